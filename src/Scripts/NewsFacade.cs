using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class NewsFacade : MonoBehaviour
{
    private const string NEWS_KEY = "newsId";
	
	// Internal data
	private bool dataLoaded;

	// Singleton implementation
	private static NewsFacade _instance;
	/// <summary>
	/// Lazily creates a persistent host. The constructor itself registers the component and sets
	/// _instance when AddComponent runs.
	/// </summary>
	public static NewsFacade Instance
	{
		get
		{
			if( _instance == null )
			{
				GameObject go = new GameObject("NewsFacade");
				DontDestroyOnLoad( go ) ;
				_instance = go.AddComponent<NewsFacade>();
			}
			return _instance;
		}
	}

	// List of the newslet
	public List<NewsVO> news = new List<NewsVO>();
	
	// Create the facade, put it in the main registry, set the global instance variable
	public NewsFacade() {
		Facades<NewsFacade>.Register( this );
		_instance = this;
	}

	// Properties
	
	public bool _pLoaded { get { return dataLoaded; } }
	
	
    /// Called when the data.json is loaded
	public void OnDataLoaded( JsonData data )
	{
		
		// Appends without clearing, so a second load duplicates every entry.
		for (int i = 0; i < data["news"].Count; i++){
			news.Add(new NewsVO (data["news"][i]));
		}
		
		// Set said flag
		dataLoaded = true;
	} // OnDataLoaded
	
	
} // Class
