/*
 * Builds one level's settings from JSON. The constructor parses four numbers. It then fills three
 * lists of PrefabHolder types, each through getPrefabHolderArray, which makes one object per array
 * element and passes that element to proxyConstructor. setUpForLevel must run before the level is
 * played. It loads every prefab that is not yet loaded and zeroes each hazard's timer. Numbers
 * that fail to parse become 0. Missing or non-array lists become empty lists, so none of the three
 * lists is ever null after construction.
 */
using UnityEngine;
using System;
using System.Globalization;
using LitJson;

public class SnappySnacksLevel
{
	#region KEYS
	private const string LEVEL_NUM_KEY = "levelNumber";
	private const string TOTAL_FOOD_KEY = "totalFoodNeeded";
	private const string FISH_POP_KEY = "fishPopulation";
	private const string BIG_SMALL_RATIO_KEY = "smallFishToBigRatio";
	private const string ENEMY_NAMES_KEY = "enemies";
	private const string PLAYER_LEVELS_KEY = "playerPrefabs";
	private const string HAZARD_NAMES_KEY = "hazards";
	#endregion
	
	public int levelNumber;
	public int totalFoodNeeded;
	public int fishPopulation;	
	public float smallFishToBigRatio;
	public BetterList<PlayerSizeLevel> playerSizeLevels;
	public BetterList<HazardDefinition> hazardList;
	public BetterList<PrefabHolder> enemyPrefabs;
		
	public SnappySnacksLevel(JsonData levelData)
	{
		string temp = string.Empty;
		
		//levelNumber
		Utils.tryParseJson<string>(LEVEL_NUM_KEY, ref temp, levelData);
		// int.TryParse with NumberStyles.Integer rejects text such as "3.0", which leaves the
		// field at 0.
		int.TryParse(temp, NumberStyles.Integer, CultureInfo.InvariantCulture, out levelNumber);		
		
		//totalFoodNeeded
		temp = string.Empty;
		Utils.tryParseJson<string>(TOTAL_FOOD_KEY, ref temp, levelData);
		int.TryParse(temp, NumberStyles.Integer, CultureInfo.InvariantCulture, out totalFoodNeeded);		

		//fishPopulation
		temp = string.Empty;
		Utils.tryParseJson<string>(FISH_POP_KEY, ref temp, levelData);
		int.TryParse(temp, NumberStyles.Integer, CultureInfo.InvariantCulture, out fishPopulation);		
		
		//smallFishToBigRatio
		temp = string.Empty;
		Utils.tryParseJson<string>(BIG_SMALL_RATIO_KEY, ref temp, levelData);
		float.TryParse(temp, NumberStyles.Float, CultureInfo.InvariantCulture, out smallFishToBigRatio);		
		
		//enemies
		enemyPrefabs = this.getPrefabHolderArray<PrefabHolder>(ENEMY_NAMES_KEY, levelData);
		
		//hazards
		hazardList = this.getPrefabHolderArray<HazardDefinition>(HAZARD_NAMES_KEY, levelData);
		
		//playerPrefabs
		playerSizeLevels = this.getPrefabHolderArray<PlayerSizeLevel>(PLAYER_LEVELS_KEY, levelData);
	}
	
	/// <summary>
	/// Sets up for level.  Loads the prefabs if they are not in the cache
	/// </summary>
	public void setUpForLevel()
	{
		this.loadPrefabs<PlayerSizeLevel>(playerSizeLevels);
		
		this.loadPrefabs<PrefabHolder>(enemyPrefabs);
		
		this.loadPrefabs<HazardDefinition>(hazardList);
		
		//Reset the hazard timers
		for(int i = 0; i < hazardList.Count; i++)
		{
			// Timers start from zero every time the level is set up, so a replay does not carry
			// over elapsed time.
			hazardList[i].checkTimer = 0f;
		}
	}
	
	/// <summary>
	/// The result of getPrefab is not checked; an element whose prefab failed to load stays in the
	/// list with a null prefab.
	/// </summary>
	private void loadPrefabs<T>(BetterList<T> prefabArray) where T : PrefabHolder
	{		
		for(int i = 0; i < prefabArray.Count; i++)
		{
			prefabArray[i].getPrefab();
		}		
	}
	
	/// <summary>
	/// T must have a parameterless constructor, because each element is created with new T() and
	/// then filled by proxyConstructor.
	/// </summary>
	private BetterList<T> getPrefabHolderArray<T>(string elementKey, JsonData data) where T : PrefabHolder, new()
	{
		JsonData jdata;
		
		try
		{
			// An exception thrown by this lookup is caught below, and the caller gets an empty
			// list.
			jdata = data[elementKey];
		}
		catch(System.Exception e)
		{			
			Debug.Log("SnappySnacksLevel:  Exception caught while getting PrefabHolder array ["+elementKey+"]. Error [" + e.Message + "]");
			return new BetterList<T>();
		}

		// A value that is present but is not an array is logged and also gives an empty list.
		if(!jdata.IsArray)
		{
			Debug.Log("SnappySnacksLevel: PrefabHolder array [" + elementKey + "] is not an array!");
			return new BetterList<T>();
		}

		BetterList<T> outList = new BetterList<T>();		
		
		int count = jdata.Count;
		for(int i = 0; i < count; i++)
		{
			// Each array element must be something proxyConstructor can read.
			T element = new T();
			element.proxyConstructor(jdata[i]);			
			outList.Add(element);
		}
		
		return outList;
	}
}
