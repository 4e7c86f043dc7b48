/*
 * Holds a prefab name read from JSON and loads the prefab by that name from Resources the first
 * time it is asked for. The prefab's FishProperties component is cached at the same time.
 */
using LitJson;
using UnityEngine;

public class PrefabHolder 
{	
	private const string PREFAB_KEY = "prefab";
	
	public GameObject prefab;
	public FishProperties fishProperties;
	public string prefabName;	
	
	
	public PrefabHolder ()
	{
	}

	public virtual void proxyConstructor (JsonData data)
	{		
		Utils.tryParseJson<string>(PREFAB_KEY, ref prefabName, data);
	}
	
	/// <summary>
	/// Returns true at once if the prefab is already loaded, so repeated calls do not load it
	/// again.
	/// </summary>
	public bool getPrefab()
	{
		if(prefab != null)
		{
			return true;	
		}
		
		// Resources.Load returns null when no asset has this name, which is handled below.
		prefab = (GameObject)Resources.Load(prefabName);
		
		if(prefab == null)
		{
			Debug.LogError("PlayerSizeLevel: Unable to find prefab ["+prefabName+"]!");
			return false;
		}
		
		// This stays null if the prefab has no FishProperties component; the method still returns
		// true.
		fishProperties = prefab.GetComponent<FishProperties>();
		
		return true;
	}
}
