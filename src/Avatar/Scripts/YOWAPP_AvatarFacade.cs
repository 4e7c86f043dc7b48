/*
 * Provides a singleton facade whose Instance getter builds a persistent GameObject, adds this
 * component and calls init. init loads the male and female base prefabs from Resources. Blank
 * avatars are created as YOWAPP_AvatarInfo, and saving first copies HubCrystalManager's data into
 * the "HubCrystals" property. Player prefs are turned off.
 */
using UnityEngine;
using LitJson;


public class YOWAPP_AvatarFacade : AvatarFacade
{
	public const string MALE_PREFAB_NAME = "Avatar_Boy";
	public const string FEMALE_PREFAB_NAME = "Avatar_Girl";
	
	// stored avatar variables, don't want to keep re-spawning them, they're not heavy lods
	public GameObject maleBasePrefab;
	public GameObject femaleBasePrefab;


	/// <summary>
	/// Hides the base Instance. When this getter creates the object, the stored instance is this
	/// subclass, so the cast below succeeds.
	/// </summary>
	public static new YOWAPP_AvatarFacade Instance // override so we return the YOWAPP type (it's a singleton)
	{
		get
		{
			if(AvatarFacade._instance == null)
			{
				GameObject thisGameObject = new GameObject("AvatarFacade");
				
				// Keeps the facade and its loaded prefabs alive across scene loads.
				GameObject.DontDestroyOnLoad(thisGameObject);
				
				AvatarFacade._instance = thisGameObject.AddComponent<YOWAPP_AvatarFacade>();
				AvatarFacade._instance.init();
			}
			return (YOWAPP_AvatarFacade)AvatarFacade._instance;
		}
	}

	override public void init()
	{
		base.init();
		
		// load prefabs
		maleBasePrefab = (GameObject)Resources.Load(MALE_PREFAB_NAME);
		femaleBasePrefab = (GameObject)Resources.Load(FEMALE_PREFAB_NAME);
	

		// A missing prefab only logs a warning, and its field stays null.
		if(maleBasePrefab == null) Debug.LogWarning("AvatarFacade: Unable to find male base prefab!");
		if(femaleBasePrefab == null) Debug.LogWarning("AvatarFacade: Unable to find female base prefab!");
	}
	
	protected override AvatarInfo getBlankAvatar()
	{
		return new YOWAPP_AvatarInfo();
	}

	protected override string GetSaveData() {

		// Refreshes the crystal data before base serialization so the saved JSON holds the current
		// state. Assigning stringValue also marks the property as STRING.
		AvatarProperty hubcrystalProp = _currentUsersAvatar.getProperty( "HubCrystals" );
		hubcrystalProp.stringValue = HubCrystalManager.Save();
		return base.GetSaveData();
	}

	public override bool doUsePlayerPrefs {
		get {
			return false;
		}
	}

	

}
