using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FruitFlingerGameManager : MonoBehaviour
{
	private const string SIGN_SUFFIX = "Sign";
	private const float BLOCK_SPAWN_CHANCE = 0.8f; //percent of time a block will spawn

	private const float TIME_BONUS_FOR_TARGET = 10.0f; //seconds points are worth

	private const float BONUS_LOST_PER_SECOND = 0.2f; //bonus multiplier lost per second
	private const float BONUS_GAINED_PER_TARGET = 2.0f; //bonus multiplier gained per target
	private const float BONUS_THRESHOLD = 5.0f; //bonus charge needed
	private const float BONUS_DURATION = 20.0f; //amount of time bonus lasts in seconds
	
	private const int NUM_SIMULTANEOUS_BLOCKS = 3; //number of blocks onscreen at a given time (for performance reasons)
	private const int NUM_SIMULTANEOUS_TIME_TARGETS = 1; //number of time targets onscreen at a given time (for performance reasons)
	private const int NUM_SIMULTANEOUS_TARGETS = 2; //number of misc targets onscreen at a given time (for performance reasons)
	
	public static FruitFlingerGameManager Instance; //light singleton reference
	
	//static info
	private static int[] TARGETS_NEEDED_PER_LEVEL = new int[]{4,5,6,7,8,9,10,11,12,13};
	public static float TIME_PENALTY_FOR_WRONG_BASKET = 15.0f; //amount of time lost when throwing fruit into the wrong basket
	public static float STARTING_TIME = 90.0f; //starting time for a level
	
	private static string[] BLOCK_PREFAB_NAMES = new string[]{"Blocks1","Blocks8","Blocks8","Blocks8","Blocks9","Blocks9"};
	private static string[] BASKET_PREFAB_NAMES = new string[]{"Basket1","Basket2","Basket3"};
	public static string TIME_TARGET_PREFAB_NAME = "TargetTime";
	public static string GAME_ID = "FruitFlinger";
	
	//gameobject spawn references
	public BlockSpawnPattern[] blockSpawnPatterns;
	public GameObject[] timeTargetSpawnPoints;
	public GameObject[] blockSpawnPoints;
	public GameObject[] basketSpawnpoints;
	public GameObject groundPlane; //plane ontop of which playing field lay
	
	//alt-stored game vars
	public float bonusCharge; //between 0 and bonusThreshold
	public int targetsKnockedDown;
	public int level;
	
	//bonus knocked down targets.
	public bool isBonusing = false;
	
	//is the game playing
	public bool isPlayingGame = false;
	
	public Vector3 signSpawnOffset;
	public List<GameObject> activeSigns = new List<GameObject>();
	
	#region vars
	private GameObject[] timeTargetSpawnPointOccupancy;
	private GameObject[] basketSpawnPointOccupancy; //indexed basket game objects (null means vacant)
	private GameObject[] blockSpawnPointOccupancy; //indexed block game objects (null means vacant)
	
	public List<GameObject> activeTrashProjectiles = new List<GameObject>(); //in game projectiles still flyin around
	
	private float bonusTimer; //how long until the bonus is over
	private float gameTimeRemaining; //time before game ends
	
	#endregion
	
	#region monobehavior
	private void OnDestroy()
	{
		Instance = null;
	}
	
	private void Awake()
	{
		Instance = this;
		//weed out nulls so there's no functions unplugged
		ensureGameObjectArray(ref timeTargetSpawnPoints);
		ensureGameObjectArray(ref blockSpawnPoints);
		ensureGameObjectArray(ref basketSpawnpoints);
		
		// Occupancy arrays run in parallel with the compacted spawn point arrays, so they must be
		// sized after the compaction above.
		timeTargetSpawnPointOccupancy = new GameObject[timeTargetSpawnPoints.Length];
		blockSpawnPointOccupancy = new GameObject[blockSpawnPoints.Length];
		basketSpawnPointOccupancy = new GameObject[basketSpawnpoints.Length];
		
		AudioFacade.Instance.StartMusic("mu_fruit_flinger");

		//use the lowest quality level
		QualitySettings.SetQualityLevel(0);

		//cap the frame rate
		Application.targetFrameRate = 60;
	}

	private void Start()
	{
		// A game starts on its own here only when no GUILayoutFacade instance exists.
		if(Facades<GUILayoutFacade>.Instance == null)
		{
			startGame();
		}
	}
	
	/// <summary>
	/// Removes null entries and keeps the order. If there are no nulls, the array is left as it is.
	/// </summary>
	private void ensureGameObjectArray(ref GameObject[] goArray)
	{
		int noNullCount = 0;
		for (int i = 0; i < goArray.Length; i++) 
		{
			if(goArray[i] != null)
			{
				noNullCount++;
			}
		}
		if(noNullCount == goArray.Length)
			return;
		int indx = 0;
		GameObject[] butcheredList = new GameObject[noNullCount];
		for (int i = 0; i < goArray.Length; i++) 
		{
			if(goArray[i] != null)
			{
				butcheredList[indx] = goArray[i];
				indx++;
			}
		}
		goArray = butcheredList;
	}
	
	private void Update()
	{
		if(!isPlayingGame)
			return;
		
		//handle bonus meter charging
		bonusCharge = Mathf.Max(0, bonusCharge - Time.deltaTime * BONUS_LOST_PER_SECOND);
		
		//handle bonus timer
		if(isBonusing)
		{
			bonusTimer -= Time.deltaTime;
			if(bonusTimer <= 0.0f)
			{
				isBonusing = false;
				bonusCharge = 0;
				if(FruitFlingerHUD.Instance)
					FruitFlingerHUD.Instance.stopRainbow();
			}
		}
		
		//handle game time
		gameTimeRemaining -= Time.deltaTime;
		if(gameTimeRemaining <= 0)
		{
			endGame();
		}
		else //speed up the music as time runs out
		{
			// Elapsed time is clamped to 0..STARTING_TIME, so time bonuses that push the remaining
			// time above the start value cannot take the easing below its start.
			Facades<AudioFacade>.Instance.musicSpeed = Easing.Ease(Easing.EaseType.QuartInOut,Mathf.Clamp(STARTING_TIME - gameTimeRemaining,0,STARTING_TIME),STARTING_TIME,1.0f,1.5f);
		}
	}
	#endregion
	
	public void pauseGame()
	{
		isPlayingGame = false;
	}
	
	public void resumeGameplay()
	{
		isPlayingGame = true;
	}
	
	//void all variables to default state
	public void reset()
	{
		gameTimeRemaining = STARTING_TIME;
		targetsKnockedDown = 0;
		bonusCharge = 0;
		isBonusing = false; //not bonusing
		
		// The list is copied first, because disposeOfArray clears entries in the array it is
		// given; the list itself is emptied afterwards.
		disposeOfArray(activeSigns.ToArray());
		activeSigns.Clear();

		disposeOfArray(basketSpawnPointOccupancy);
		clearBlocks();
		if(FruitFlingerHUD.Instance)
			FruitFlingerHUD.Instance.stopRainbow();
	}
	
	private void clearBlocks()
	{
		if(blockSpawnPointOccupancy == null)
			return;
		for (int i = 0; i < blockSpawnPointOccupancy.Length; i++) 
		{
			if(blockSpawnPointOccupancy[i] == null)
				continue;
			FruitFlingerObjectPool.Instance.disposeOfObject(blockSpawnPointOccupancy[i]);
			blockSpawnPointOccupancy[i] = null;
		}
	}
	
	public void completeLevel()
	{
		// Play stops before targets are knocked down, so the knock-down callbacks award nothing
		// and respawn nothing.
		isPlayingGame = false;
		
		Facades<AudioFacade>.Instance.musicSpeed = 1;
		knockDownAllTargets();
		StartCoroutine(endOfLevelWait());
	}
	
	private IEnumerator endOfLevelWait()
	{
		yield return new WaitForSeconds(2.0f);
		if(FruitFlingerHUD.Instance != null)
		{
			FruitFlingerHUD.Instance.endOfLevel();
		}
	}
	
	private void knockDownAllTargets()
	{
		FruitFlingerProjectile ff;
		for (int i = 0; i < activeTrashProjectiles.Count; i++) 
		{
			ff = activeTrashProjectiles[i].GetComponent<FruitFlingerProjectile>();
			if(ff != null)
			{
				ff.dispose();
			}
			else
			{
				Debug.Log("Unable to find projectile script on trash");
			}
		}
		activeTrashProjectiles.Clear();
		disposeOfArray(timeTargetSpawnPointOccupancy);
	}
	
	/// <summary>
	/// Objects with a FruitFlingerTarget are knocked down and keep their slot here. Any other
	/// object is returned to the pool and its slot cleared.
	/// </summary>
	private void disposeOfArray(GameObject[] occupancyArray)
	{
		if(occupancyArray == null || occupancyArray.Length == 0)
			return;
		for (int i = 0; i < occupancyArray.Length; i++) 
		{
			if(occupancyArray[i] == null)
				continue;
			FruitFlingerTarget ff = occupancyArray[i].GetComponent<FruitFlingerTarget>();
			if(ff == null)
			{
				FruitFlingerObjectPool.Instance.disposeOfObject(occupancyArray[i]);
				occupancyArray[i] = null;
			}
			else
			{
				ff.knockDown();
			}
		}
	}
	
	#region start and end game
	
	public void startNextLevel()
	{
		startGame(level + 1);
	}
	
	//setup game objects
	public void startGame(int level = 1)
	{
		this.level = level;
		
		//void all variables to blank
		reset();
		
		//pick random block spawn pattern
		BlockSpawnPattern randomBlockPattern = blockSpawnPatterns[UnityEngine.Random.Range(0,blockSpawnPatterns.Length)];
		//fill pattern with random blocks
		for (int i = 0; i < randomBlockPattern.blockSpawnPoints.Length; i++) 
		{
			for (int j = 0; j < blockSpawnPoints.Length; j++) 
			{
				// Pattern points are matched to spawn points by reference, so occupancy index j
				// matches blockSpawnPoints index j.
				if(randomBlockPattern.blockSpawnPoints[i] != blockSpawnPoints[j])
					continue;
				GameObject grabbedGo = FruitFlingerObjectPool.Instance.getObject(BLOCK_PREFAB_NAMES);
				grabbedGo.transform.position = blockSpawnPoints[j].transform.position;
				blockSpawnPointOccupancy[j] = grabbedGo;
			}
		}
		
		//throw in baskets wherever there was a block spawn point by indexing (assume input list was not randomized and the baskets were randomized in the unity game editor
		//bascket names
		BetterList<string> baskets = new BetterList<string>();
		for (int i = 0; i < BASKET_PREFAB_NAMES.Length; i++) 
		{
			baskets.Add(BASKET_PREFAB_NAMES[i]);
		}
		
		// Each basket type is used once, in random order; after all three are used, any type may
		// repeat. A basket takes the same index as the block it sits on.
		for (int i = 0; i < blockSpawnPointOccupancy.Length; i++) 
		{
			if(blockSpawnPointOccupancy[i] == null)
				continue;
			//spawn a basket on the top of the block
			Transform block = blockSpawnPointOccupancy[i].transform.Find("Top");
			if(block == null)
				continue;
			GameObject basket = null;
			string basketString = string.Empty;
			if(baskets.Count > 0)
			{
				int randomBasketIndex = UnityEngine.Random.Range(0,baskets.Count);
				basketString = baskets[randomBasketIndex];
				basket = FruitFlingerObjectPool.Instance.getObject(basketString);
				baskets.RemoveAt(randomBasketIndex);
			}
			else
			{
				basket = FruitFlingerObjectPool.Instance.getObject(BASKET_PREFAB_NAMES);
				basketString = basket.name;
			}
			
			if(basket == null)
				continue;
			
			basket.transform.position = block.position;
			basketSpawnPointOccupancy[i] = basket;
			
			//show a sign of which fruit belongs in which basket
			if(!FruitFlingerObjectPool.Instance.hasAvalibleObject(basketString + SIGN_SUFFIX))
				continue;
			basket = FruitFlingerObjectPool.Instance.getObject(basketString + SIGN_SUFFIX);
			basket.transform.position = block.position + signSpawnOffset;
			activeSigns.Add(basket);
		}
		
		for (int i = 0; i < NUM_SIMULTANEOUS_TIME_TARGETS; i++)
			spawnObject(TIME_TARGET_PREFAB_NAME,timeTargetSpawnPoints,ref timeTargetSpawnPointOccupancy);
		
		//make sure to skip the first catapult update step, otherwise 1st projectile misfires wildly
		FruitFlingerCatapultManager.SKIP_FRAME_FLAG = true;
		
		isPlayingGame = true;
	}
	
	private int currentBasketSpawnPointOccupancy()
	{
		int occupied = 0;
		for (int i = 0; i < basketSpawnPointOccupancy.Length; i++) 
		{
			if(basketSpawnPointOccupancy[i] == null)
				continue;
			occupied++;
		}
		return occupied;
	}
	
	private int currentTimeTargetSpawnPointOccupancy()
	{
		int occupied = 0;
		for (int i = 0; i < timeTargetSpawnPointOccupancy.Length; i++) 
		{
			if(timeTargetSpawnPointOccupancy[i] == null)
				continue;
			occupied++;
		}
		return occupied;
	}
	
	public void endGame()
	{
		// As in completeLevel, play stops first so the clean-up knock-downs score nothing.
		isPlayingGame = false;
		Facades<AudioFacade>.Instance.musicSpeed = 1;
		knockDownAllTargets();
		StartCoroutine(gameOverWait());
	}
	
	private IEnumerator gameOverWait()
	{
		yield return new WaitForSeconds(2.0f);
		if(FruitFlingerHUD.Instance != null)
		{
			FruitFlingerHUD.Instance.gameOver();
		}
	}
	#endregion
	
	public int bonus
	{
		get{
			// Reports 5 during a bonus; otherwise the whole part of the charge, 0 to 4 below the
			// threshold.
			return isBonusing ? 5 : Mathf.FloorToInt(bonusCharge);
		}
	}
	
	public float getLevelProgress()
	{
		// targetsNeeded is at least 4, so the division never divides by zero.
		return Mathf.Clamp01((float) targetsKnockedDown / (float) targetsNeeded());
	}
	
	public int targetsNeeded()
	{
		// The level is clamped into the table: level 1 needs 4 targets, level 10 and above need
		// 13, and levels below 1 need 4.
		return TARGETS_NEEDED_PER_LEVEL[Mathf.Clamp(level-1,0,TARGETS_NEEDED_PER_LEVEL.Length-1)];
	}
	
	public float getTimeRemaining()
	{
		return gameTimeRemaining;
	}
	
	public void spawnBlocks(int numBlocks)
	{
		for (int i = 0; i < numBlocks; i++) 
		{
			spawnBlocks();
		}
	}
	
	//spawns a block at a random open spawn point
	public void spawnBlocks()
	{
		spawnObject(BLOCK_PREFAB_NAMES,blockSpawnPoints,ref blockSpawnPointOccupancy);
	}
	
	private void spawnObject(string objectName, GameObject[] spawnPointArray, ref GameObject[] spawnPointOccupancyArray)
	{
		spawnObject(new string[]{objectName},spawnPointArray,ref spawnPointOccupancyArray);
	}
	
	//finds an open spawnpoint and assigns a pickup to it, then updates arrays to show it's taken and updates the pool
	private void spawnObject(string[] possibleObjectNames, GameObject[] spawnPointArray, ref GameObject[] spawnPointOccupancyArray)
	{
		//error checking,  shouldn't need
		if(!FruitFlingerObjectPool.Instance.hasAvalibleObject(possibleObjectNames))
		{
			Debug.LogError("FruitFlingerGameManager: Prefab pool has run out of object types [" + (possibleObjectNames == null ? string.Empty : string.Join(",", possibleObjectNames)) + "]. Cannot spawn a new one.");
			return;
		}
		
		//find empty spawn position
		BetterList<int> availablePoints = new BetterList<int>();
		for (int i = 0; i < spawnPointOccupancyArray.Length; i++) 
		{
			if(spawnPointOccupancyArray[i] != null)
				continue;
			availablePoints.Add(i);
		}
		
		int indx = availablePoints[UnityEngine.Random.Range(0,availablePoints.Count)];
		
		GameObject go = FruitFlingerObjectPool.Instance.getObject(possibleObjectNames);
		go.transform.position = spawnPointArray[indx].transform.position;
		
		//plot it in occupancy array
		spawnPointOccupancyArray[indx] = go;
	}
	
	//time target knocked down.  That means knocked down by projectile or expired from bush, etc
	public void timeTargetKnockedDown(GameObject targetInQuestion, bool didTimeOut)
	{
		//scan array for this trash
		int indx = -1;
		for (int i = 0; i < timeTargetSpawnPointOccupancy.Length; i++) 
		{
			if(timeTargetSpawnPointOccupancy[i] != targetInQuestion)
				continue;
			indx = i; //track spawn indx
			// The slot is briefly filled with this manager's own object so that the respawn below
			// cannot pick the slot being freed. The new target therefore always lands elsewhere.
			timeTargetSpawnPointOccupancy[i] = gameObject; //this has the effect of making a more readable UI in the inspector (no actual nulls in array) as well as representing something
			break;
		}
		
		//return it to the pool
		FruitFlingerObjectPool.Instance.disposeOfObject(targetInQuestion);
		
		//spawn a new version
		if(isPlayingGame && didTimeOut)
		{
			spawnObject(TIME_TARGET_PREFAB_NAME,timeTargetSpawnPoints,ref timeTargetSpawnPointOccupancy);
		}
		
		//mark the CURRENT spawn indx as open... releases lock so another can spawn
		if(indx != -1)
		{
			timeTargetSpawnPointOccupancy[indx] = null;
		}
		else
		{
			Debug.LogError("FruitFlingerGameManager: Something has gone horribly wrong! This should never happen! Abandon Ship!");
			endGame();
		}
		
		//check if projectile knocked it down and hence if time score should be awarded
		if(isPlayingGame && !didTimeOut)
		{
			gameTimeRemaining += TIME_BONUS_FOR_TARGET;
			AddToBonus();
		}
	}

	public void trashWentInBasket()
	{
		targetsKnockedDown++;
		AddToBonus();
		
		//correct sfx
		Facades<AudioFacade>.Instance.PlaySound("gui_correct");
		
		//if level complete, end it
		if(targetsKnockedDown >= targetsNeeded() && isPlayingGame)
		{
			completeLevel();
		}
	}

	public void wrongTrashWentInBasket()
	{
		Facades<AudioFacade>.Instance.PlaySound("gui_incorrect");
		
		//penalty here
		gameTimeRemaining -= TIME_PENALTY_FOR_WRONG_BASKET;
		if(FruitFlingerHUD.Instance != null)
		{
			FruitFlingerHUD.Instance.startTimePenalty();
		}
	}
	
	//target (trash looking)
	public void targetKnockedDown(GameObject targetInQuestion, bool didTimeOut)
	{
		//scan array for this trash
		int indx = -1;
		for (int i = 0; i < basketSpawnPointOccupancy.Length; i++) 
		{
			if(basketSpawnPointOccupancy[i] != targetInQuestion)
				continue;
			indx = i; //track spawn indx
			basketSpawnPointOccupancy[i] = gameObject; //this has the effect of making a more readable UI in the inspector (no actual nulls in array) as well as representing something
			break;
		}
		
		//return it to the pool
		FruitFlingerObjectPool.Instance.disposeOfObject(targetInQuestion);
		
		//mark the CURRENT spawn indx as open... releases lock so another can spawn
		if(indx != -1)
		{
			basketSpawnPointOccupancy[indx] = null;
		}
		else
		{
			Debug.LogError("FruitFlingerGameManager: Something has gone horribly wrong! This should never happen! Abandon Ship!");
			endGame();
		}
		
		//check if projectile knocked it down and hence if time score should be awarded
		if(isPlayingGame && !didTimeOut)
		{
			targetsKnockedDown++;
			AddToBonus();
		}
		
		//if level complete, end it
		if(targetsKnockedDown >= targetsNeeded() && isPlayingGame)
		{
			completeLevel();
		}
	}
	
	//trash projectile has been shot
	public void trashFired(GameObject trashInQuestion)
	{
		//sanity check 
		if(activeTrashProjectiles.Contains(trashInQuestion))
			return;
		
		activeTrashProjectiles.Add(trashInQuestion);
	}
	
	//trash projectile has expired
	public void trashExpired(GameObject trashInQuestion)
	{
		//sanity check
		if(!activeTrashProjectiles.Contains(trashInQuestion))
			return;
		
		activeTrashProjectiles.Remove(trashInQuestion);
	}
	
	//add to bonus if not at threshold, otherwise initiate bonus if needed
	private void AddToBonus()
	{
		// No charge builds up while a bonus is running; once the bonus ends, the charge restarts
		// from zero.
		if(isBonusing)
			return;
		
		bonusCharge += BONUS_GAINED_PER_TARGET;
		if(bonusCharge < BONUS_THRESHOLD)
			return;
		
		//initiate bonus
		isBonusing = true;
		bonusTimer = BONUS_DURATION;
		
		if(AudioFacade.Instance != null)
			AudioFacade.Instance.PlaySound("powerup");
		
		if(FruitFlingerHUD.Instance != null)
		{
			FruitFlingerHUD.Instance.startRainbow();
		}
	}
}
