using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class PartnersFacade : MonoBehaviour
{
    private const string  PARTNER_KEY = "partnerId";
	
	// Internal data
	private bool dataLoaded;

	// Singleton implementation
	private static PartnersFacade _instance;
	/// <summary>
	/// Creates a persistent host on first access. The constructor registers it and sets _instance.
	/// </summary>
	public static PartnersFacade Instance
	{
		get
		{
			if( _instance == null )
			{
				GameObject go = new GameObject("PartnerFacade");
				DontDestroyOnLoad( go ) ;
				_instance = go.AddComponent<PartnersFacade>();
			}
			return _instance;
		}
	}

	// List of the newslet
	public List<PartnerVO> partners = new List<PartnerVO>();
	
	// Create the facade, put it in the main registry, set the global instance variable
	public PartnersFacade() {
		Facades<PartnersFacade>.Register( this );
		_instance = this;
	}

	// Properties
	public bool _pLoaded { get { return dataLoaded; } }
	
    /// Called when the data.json is loaded
	public void OnDataLoaded( JsonData data )
	{
		Debug.Log ("=========PARTNERS===================");

		// Logs the whole payload on every load.
		Debug.Log(data.ToJson());

		// Appends without clearing, so repeated loads duplicate partners.
		for (int i = 0; i < data["partners"].Count; i++){
			partners.Add(new PartnerVO (data["partners"][i]));
				}
		
		// Set said flag
		dataLoaded = true;
	} // OnDataLoaded
	
	
} // Class
