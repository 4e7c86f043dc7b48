/*
 * Runs one round of the fish-eating game. Awake loads level definitions from JSON; each frame then
 * drains the yowie meter, times the hoover power, prunes destroyed enemies, rolls hazards and
 * spawns fish until the level's population is reached. Fish eaten through playerAteFish add meter
 * charge, food and score, grow the player through the level's size steps, and end the round at the
 * food target, while PlayerHit costs lives. updatePlayParameters has to run after any change of
 * level or size index, since it derives the current bounds, HUD state and camera coverage from
 * them.
 */
using UnityEngine;
using LitJson;

public class SnappySnacksController : MonoBehaviour {
  public static SnappySnacksController Instance;
  public GameObject[] enemies;
  private const float HOOVER_TIME = 8f;
  private const float YOWIE_METER_DROP_PER_SECOND = 0.02f;
  private const float YOWIE_METER_GAIN_PER_FISH = 0.075f;
  private const float SPAWN_TIME = 0.25f;
  private const int INITIAL_LIVES = 3;
  public Rect playerMovementBounds = new Rect(0, 0, 0, 0);
  [System.NonSerialized]
  public Rect currentPlayerMovementBounds = new Rect(0, 0, 0, 0);

  /// <summary>
  /// One is picked at random for each hit.
  /// </summary>
  private static string[] FISH_HIT_SFX_NAMES = new string[]{"pl_fish_lose_life_01", "pl_fish_lose_life_02", "pl_fish_lose_life_03"};

  public Rect[] enemyEntryPoints = new Rect[]{};
  public float yowieMeterDecimal;
  public int level;
  public int endLevel;
  /// <summary>
  /// Spawn balance: about this many smaller fish are wanted for each fish at or above the player's
  /// rank; startGame overwrites it per level.
  /// </summary>
  public float numSmallFishToBig = 2;
  public int lives = INITIAL_LIVES;
  public int totalFoodPointsForCompletion = 225;
  public int foodPoints;
  public int score;
  /// <summary>
  /// Level 0 gives 1 crystal and 5 xp; level 3 gives 15 crystals and 20 xp.
  /// </summary>
  public int crystals { get { return Mathf.Max(1, level * 5); } }
  public int xp { get { return (level + 1) * 5; } }

  public int targetPopulation;
  public int currentPlayerSizeIndex;
  public TextAsset levelsJson;
  private BetterList<SSEnemyController> liveEnemies = new BetterList<SSEnemyController>();
  /// <summary>
  /// Counts down only while the population is below target; a fish spawns each time it goes
  /// negative.
  /// </summary>
  private float timer = SPAWN_TIME;
  public BetterList<SnappySnacksLevel> levels = new BetterList<SnappySnacksLevel>();

  /// <summary>
  /// Seconds of hoover power left; positive only after the meter fills.
  /// </summary>
  private float hooverTimer = 0;
  private AudioSource ambienceLoop = null;

  // Use this for initialization
  void Awake() {
    Instance = this;
    // Sorted ascending by rank; every entry needs a FishProperties component.
    this.sortFishArray(ref this.enemies);
    
    LitJson.JsonReader reader = new LitJson.JsonReader(levelsJson.text);
    LitJson.JsonData json = LitJson.JsonMapper.ToObject(reader);
    json.SetJsonType(JsonType.Array);
    if (!json.IsArray) {
      Debug.Log("SnappySnacksController: Levels Json is not an array!");
      return;
    }

    // Each array element becomes one level, indexed by level from 0.
    int levelCount = json.Count;
    for (int i = 0; i < levelCount; i++) {
      levels.Add(new SnappySnacksLevel(json[i]));
    }

    level = 0;
    // updatePlayParameters reads currLevel, so the JSON must hold at least one level.
    updatePlayParameters();

    // Handle kept so Quit can stop the ambience.
    ambienceLoop = AudioFacade.Instance.PlaySound("underwater_ambience", null, .5f, 0, true, 1);

    isQuitting = false;
  }
  bool isQuitting = false;
  // Update is called once per frame
  void Update() {
    // Debug shortcut: with keypad 4 and 2 held, Space grows the player one size (never past the
    // last) and Right Arrow wins the round.
    if (Input.GetKey(KeyCode.Keypad4) && Input.GetKey(KeyCode.Keypad2)) {
      if (Input.GetKeyDown(KeyCode.Space) && currentPlayerSizeIndex != currLevel.playerSizeLevels.Count - 1)
        LevelUp();
      if (Input.GetKey(KeyCode.RightArrow)) {
        GameOver(true);
      }
    }

    // update level info
    if (yowieMeterDecimal < 1) {
      // Drains 0.02 per second while below 1, so half a meter empties in 25 seconds; a full meter
      // stays full until the hoover ends.
      yowieMeterDecimal = Mathf.Clamp01(yowieMeterDecimal - Time.deltaTime * YOWIE_METER_DROP_PER_SECOND);
      if (SnappySnacksHUD.Instance != null) {
        SnappySnacksHUD.Instance.yowieMeterChanged(yowieMeterDecimal);
      }
    }

    // When the 8 second hoover runs out, the meter resets to empty and suction stops.
    if (hooverTimer > 0) {
      hooverTimer -= Time.deltaTime;
      if (hooverTimer <= 0) {
        yowieMeterDecimal = 0;
        SSPlayerController.isSucking = false;
        if (SnappySnacksHUD.Instance != null) {
          SnappySnacksHUD.Instance.yowieMeterChanged(yowieMeterDecimal);
        }
      }
    }

    // remove dead enemies
    for (int i = liveEnemies.Count - 1; i >= 0; i--) {
      // The loop walks backwards so RemoveAt doesn't skip the next entry; Unity's null comparison
      // also catches destroyed enemies.
      if (liveEnemies[i] == null || liveEnemies[i].gameObject == null) {
        liveEnemies.RemoveAt(i);
      }
    }
    // Everything below compares against the live player's rank.
    if (SSPlayerController.Instance == null) { return; }

    checkForHazard();
    // check if world has enough population
    if (targetPopulation > liveEnemies.Count) {//add new enemies
      // Spawning stops once population reaches the target, which GameOver sets to 0.
      if (timer < 0) {
        timer = SPAWN_TIME;
        Vector3 spawnLocation = this.getRandomSpawnLocation();

        // find out how many of each rank to balance
        float numGreaterRank = 0, numLesserRank = 0;
        // Ranks below the player's count as lesser; equal or higher count as greater.
        for (int i = 0; i < liveEnemies.Count; i++) {
          if (liveEnemies[i].rank < SSPlayerController.Instance.rank) { numLesserRank++; }
          else { numGreaterRank++; }
        }

        BetterList<GameObject> fish = new BetterList<GameObject>();
        // True asks for a smaller fish. With ratio 2, 4 lesser and 3 greater give 2 <= 3, so a
        // smaller fish spawns; 8 lesser and 3 greater give 4 > 3, so one from the player's rank up
        // to two above spawns.
        bool isRankUpSpawn = (numLesserRank / this.numSmallFishToBig) <= numGreaterRank;
        bool atMaxSize = true;
        // If no prefab with properties ranks at or above the player, only smaller fish can spawn.
        for (int i = 0; i < currLevel.enemyPrefabs.Count; i++) {
          FishProperties p_rFishProp = currLevel.enemyPrefabs[i].fishProperties;
          if (p_rFishProp == null || p_rFishProp.rank < SSPlayerController.Instance.rank) { continue; }
          atMaxSize = false;
          break;
        }
        if (atMaxSize) { isRankUpSpawn = true; }
        for (int i = 0; i < currLevel.enemyPrefabs.Count; i++) {
          FishProperties p_rFishProp = currLevel.enemyPrefabs[i].fishProperties;
          // Keeps prefabs on the chosen side of the player's rank, never more than two ranks above
          // it.
          if (p_rFishProp == null || (isRankUpSpawn && p_rFishProp.rank >= SSPlayerController.Instance.rank) || (!isRankUpSpawn && p_rFishProp.rank < SSPlayerController.Instance.rank) || p_rFishProp.rank > SSPlayerController.Instance.rank + 2) { continue; }
          fish.Add(currLevel.enemyPrefabs[i].prefab);
        }
        // The timer was already reset, so an empty pool waits another 0.25 s before retrying.
        if (fish.Count <= 0) { return; }
        GameObject enemy = (GameObject)Object.Instantiate(fish[Random.Range(0, fish.Count)], spawnLocation, Quaternion.identity);
        fish.Release();
        SSEnemyController controller = enemy.AddComponent<SSEnemyController>();
        liveEnemies.Add(controller);
      }
      else timer -= Time.deltaTime;
    }
  }

  /// <summary>
  /// Each hazard rolls its chance every checkTime seconds; checkTime 5 with decimalChance 0.2
  /// spawns on about one check in five, at a random spawn location.
  /// </summary>
  private void checkForHazard() {
    for (int i = 0; i < currLevel.hazardList.Count; i++) {
      currLevel.hazardList[i].checkTimer += Time.deltaTime;
      if (currLevel.hazardList[i].checkTimer > currLevel.hazardList[i].checkTime) {
        currLevel.hazardList[i].checkTimer = 0;
        if (currLevel.hazardList[i].decimalChance >= Random.value) {
          Object.Instantiate(currLevel.hazardList[i].prefab, this.getRandomSpawnLocation(), Quaternion.identity);
        }
      }
    }
  }
  public Vector3 getRandomSpawnLocation() {
    // Just off a side of the camera chosen by coin flip, at a random height within the base bounds
    // rather than the size-scaled ones; z is 0.
    return new Vector3(SnappyCamera.Instance.transform.position.x + spawnDistFromCamera * (Random.value < .5f ? 1 : -1), Random.Range(playerMovementBounds.yMin, playerMovementBounds.yMax));
  }
  /// <summary>
  /// 4 units at scale 1, 6 at scale 1.5.
  /// </summary>
  public float spawnDistFromCamera {
    get {
      return 4 * currPlayerSizeLevel.normScale;
    }
  }
  
  /// <summary>
  /// x within 5 units per unit of scale either side of the camera; y within a quarter of the base
  /// bounds height either side of 0.
  /// </summary>
  public Vector3 getRandomPlayLocation(float clearanceDecimal) {
    return new Vector3(SnappyCamera.Instance.transform.position.x + 5f * currPlayerSizeLevel.normScale * Random.Range(-1f, 1f),
      (playerMovementBounds.height) * Random.Range(-.25f, .25f));
  }

  /// <summary>
  /// Past the last level, currLevel keeps reading the last level's data while the number keeps
  /// counting.
  /// </summary>
  public void nextLevel() {
    level++;
    startGame();
  }
  public void replayLevel() {
    startGame();
  }
  /// <summary>
  /// Default -1 keeps the current level. Size index and counters are reset before
  /// currPlayerSizeLevel is read, so the round starts at the smallest size.
  /// </summary>
  public void startGame(int level = -1) {
    if (level == -1) { level = this.level; }
    this.level = level;
    lives = INITIAL_LIVES;
    SnappyCamera.Instance.driftEnabled = true;
    foodPoints = 0;
    currentPlayerSizeIndex = 0;
    yowieMeterDecimal = 0;
    SSPlayerController.isSucking = false;
    // get ready to start for level
    currLevel.setUpForLevel();
    totalFoodPointsForCompletion = currLevel.totalFoodNeeded;
    targetPopulation = currLevel.fishPopulation;
    numSmallFishToBig = currLevel.smallFishToBigRatio;
    currPlayerSizeLevel.getPrefab();

    // Runs after the size reset, so bounds and camera coverage match the smallest size.
    updatePlayParameters();

    // The player spawns at the camera's x and y with z 0, after any previous player is destroyed.
    Vector3 cameraPos = new Vector3(SnappyCamera.Instance.transform.position.x, SnappyCamera.Instance.transform.position.y);
    if (SSPlayerController.Instance) {
      Destroy(SSPlayerController.Instance.gameObject);
    }
    GameObject player = (GameObject)Object.Instantiate(currPlayerSizeLevel.prefab, cameraPos, Quaternion.identity);
    player.AddComponent<SSPlayerController>();
    AudioFacade.Instance.StartMusic("SS_music", 0f, false, -1);
  }
  /// <summary>
  /// Feedback first, then the life loss; reaching exactly zero fails the round before the HUD shows
  /// the new count.
  /// </summary>
  public void PlayerHit() {
    AudioFacade.Instance.PlaySound(FISH_HIT_SFX_NAMES[Random.Range(0, FISH_HIT_SFX_NAMES.Length)], null, 1, 0, false, 1);
    AudioFacade.Instance.DipMusic(0, 1f, 1f);
    SnappyCamera.Instance.Hit();
    SSPlayerController.Instance.becomeInvincible();

    lives--;
    if (lives == 0)
      GameOver(false);
    if (SnappySnacksHUD.Instance) {
      SnappySnacksHUD.Instance.playerLivesChanged(lives);
    }
  }
  /// <summary>
  /// Zeroing targetPopulation stops spawning, and live enemies are sent off. endLevel keeps the
  /// level just played; a failure restarts from level 0, while a win keeps level so nextLevel can
  /// advance.
  /// </summary>
  void GameOver(bool didComplete) {
    SnappyCamera.Instance.driftEnabled = false;
    if (SSPlayerController.Instance != null) {
      Destroy(SSPlayerController.Instance.gameObject);
    }
    for (int i = 0; i < liveEnemies.Count; i++) {
      liveEnemies[i].exitPlayArea();
    }
    yowieMeterDecimal = 0;
    SSPlayerController.isSucking = false;
    targetPopulation = 0;
    currentPlayerSizeIndex = 0;
    endLevel = level;

    if (!didComplete) {
      level = 0;
    }
    // The size index was reset to 0 above, so this restores the smallest size's coverage.
    if (SnappyCamera.Instance != null) {
      SnappyCamera.Instance.decimalOfPlayAreaCoverage = currPlayerSizeLevel.cameraViewRatio;
    }
    if (didComplete) {
      SnappySnacksHUD.Instance.showComplete();
    }
    else {
      SnappySnacksHUD.Instance.showFailed();

    }
  }
  public void pause() {
    // Freezes everything driven by scaled time; fish Update returns early while it is 0.
    Time.timeScale = 0;
  }
  public void unpause() {
    Time.timeScale = 1f;
  }
  public void playerGotPickup(SnappySnacksFish pickupCollected) {
    AudioFacade.Instance.PlaySound("crystal_collect", null, 1, 0, false, 1);
    // Caps lives at 3, the starting count.
    lives = Mathf.Min(lives + 1, 3);
    if (SnappySnacksHUD.Instance != null) {
      SnappySnacksHUD.Instance.playerLivesChanged(lives);
    }
    // remove
    Destroy(pickupCollected.gameObject);
  }
  public void playerAteFish(SnappySnacksFish fishEaten) {
    AudioFacade.Instance.PlaySound("CoinDropB", null, 1, .2f, false, 1);
    // update yowie meter
    if (yowieMeterDecimal < 1) {
      // Adds 0.075 per fish, so from empty the 14th fish fills it if none has drained; filling
      // starts 8 s of hoover.
      yowieMeterDecimal = Mathf.Clamp01(yowieMeterDecimal + YOWIE_METER_GAIN_PER_FISH);
      if (yowieMeterDecimal >= 1) {
        if (SnappySnacksHUD.Instance != null) {
          SnappySnacksHUD.Instance.yowieMeterChanged(yowieMeterDecimal);
        }
        hooverTimer = HOOVER_TIME;
        SSPlayerController.isSucking = true;
        AudioFacade.Instance.DipMusic(0, 1f, 1f);
        AudioFacade.Instance.PlaySound("powerup", null, 1, 0, false, 1);
      }
    }

    // check to grow
    if (currentPlayerSizeIndex != currLevel.playerSizeLevels.Count - 1 && foodPoints >= (nextPlayerSizeLevel.decimalScoreForSizeIncrease * totalFoodPointsForCompletion)) {
      // The check uses food points from before this fish, so growth lands on the fish after the
      // threshold: with 225 needed and a next-size threshold of 0.4 (90 points) at 5 a fish, the
      // 19th fish triggers it. The last-index guard keeps nextPlayerSizeLevel in range, and the
      // player grows at most one size per fish.
      LevelUp();
    }
    // record stats
    foodPoints += fishEaten.foodPoints;
    score += fishEaten.scorePoints;
    if (SnappySnacksHUD.Instance != null) {
      SnappySnacksHUD.Instance.sizeProgressChanged(Mathf.Clamp01((float)foodPoints / (float)totalFoodPointsForCompletion));
    }
    // check for winning
    if (foodPoints >= totalFoodPointsForCompletion) {
      // Reaching the food target wins the round.
      GameOver(true);
    }
  }
  /// <summary>
  /// Swaps in the next size's prefab at the same pose; Instance is set before the old player is
  /// destroyed, so the effects and later calls use the new one.
  /// </summary>
  void LevelUp() {
    currentPlayerSizeIndex++;
    SSPlayerController oldController = SSPlayerController.Instance;
    GameObject player = (GameObject)Object.Instantiate(currPlayerSizeLevel.prefab, SSPlayerController.Instance.transform.position, SSPlayerController.Instance.transform.rotation);
    SSPlayerController.Instance = player.AddComponent<SSPlayerController>();
    Destroy(oldController.gameObject);

    updatePlayParameters();

    AudioFacade.Instance.PlaySound("pl_fish_grow", null, 1, 0, false, 1);

    AddParticleEffect((GameObject)Object.Instantiate(Resources.Load("FishLevelUp")));
    AddParticleEffect((GameObject)Object.Instantiate(Resources.Load("LevelUpBubbles")));
  }

  /// <summary>
  /// Placed one unit toward the camera, with emitter sizes scaled by the player's size.
  /// </summary>
  private void AddParticleEffect(GameObject effect) {
    effect.transform.position = SSPlayerController.Instance.transform.position + Vector3.back;
    foreach (ParticleEmitter emitter in effect.transform.GetComponentsInChildren<ParticleEmitter>()) {
      emitter.minSize *= Instance.currPlayerSizeLevel.normScale;
      emitter.maxSize *= Instance.currPlayerSizeLevel.normScale;
    }
  }

  public float scale { get { return currPlayerSizeLevel.normScale; } }
  /// <summary>
  /// Current bounds are the base bounds cut to the size's fractional rectangle: base x -20, width
  /// 40 with fraction x 0.25, width 0.5 gives x -10, width 20.
  /// </summary>
  void updatePlayParameters() {

    currentPlayerMovementBounds.x = playerMovementBounds.x + playerMovementBounds.width * currPlayerSizeLevel.decimalPlayArea.x;
    currentPlayerMovementBounds.y = playerMovementBounds.y + playerMovementBounds.height * currPlayerSizeLevel.decimalPlayArea.y;
    currentPlayerMovementBounds.width = playerMovementBounds.width * currPlayerSizeLevel.decimalPlayArea.width;
    currentPlayerMovementBounds.height = playerMovementBounds.height * currPlayerSizeLevel.decimalPlayArea.height;

    if (SnappySnacksHUD.Instance != null) {
      SnappySnacksHUD.Instance.playerLivesChanged(lives);
      SnappySnacksHUD.Instance.sizeProgressChanged(0);
      SnappySnacksHUD.Instance.levelChanged(level + 1);
      // Needs at least three size levels while a HUD exists; size progress shows 0 until the next
      // fish is eaten.
      SnappySnacksHUD.Instance.setSizeIncreaseArrows(currLevel.playerSizeLevels[1].decimalScoreForSizeIncrease, 
        currLevel.playerSizeLevels[2].decimalScoreForSizeIncrease);
    }
    if (SnappyCamera.Instance != null) {
      SnappyCamera.Instance.decimalOfPlayAreaCoverage = currPlayerSizeLevel.cameraViewRatio;
    }
  }

  /// <summary>
  /// Bubble sort by ascending rank, repeating passes until one makes no swap; equal ranks keep
  /// their order.
  /// </summary>
  void sortFishArray(ref GameObject[] fishArray) {
    bool isSorted = false;
    do {
      isSorted = true;
      for (int i = 0; i < fishArray.Length - 1; i++) {
        FishProperties fish0 = fishArray[i].GetComponent<FishProperties>();
        FishProperties fish1 = fishArray[i + 1].GetComponent<FishProperties>();
        if (fish1.rank < fish0.rank) {
          GameObject tmp = fishArray[i];
          fishArray[i] = fishArray[i + 1];
          fishArray[i + 1] = tmp;
          isSorted = false;
        }
      }
    }
    while (!isSorted);
  }

  public PlayerSizeLevel currPlayerSizeLevel {
    get { return this.currLevel.playerSizeLevels[this.currentPlayerSizeIndex]; }
  }
  /// <summary>
  /// Out of range at the last size, so callers check the index first.
  /// </summary>
  public PlayerSizeLevel nextPlayerSizeLevel {
    get { return this.currLevel.playerSizeLevels[this.currentPlayerSizeIndex + 1]; }
  }
  public SnappySnacksLevel currLevel {
    // Clamped so a level number past the end reads the last level.
    get { return this.levels[Mathf.Clamp(this.level, 0, this.levels.Count - 1)]; }
  }

  void OnDrawGizmos() {
    Gizmos.color = Color.white;
    GizmosPlus.drawRect(transform.position, playerMovementBounds);
    Gizmos.color = Color.green;
    GizmosPlus.drawRect(transform.position, currentPlayerMovementBounds);
    Gizmos.color = Color.red;
    for (int i = 0; i < enemyEntryPoints.Length; i++) {
      GizmosPlus.drawRect(transform.position, enemyEntryPoints[i]);
    }
  }

  /// <summary>
  /// Repeated calls do nothing; time scale is restored in case the game was paused.
  /// </summary>
  public void Quit() {
    if (isQuitting) {
      return;
    }

    isQuitting = true;
    AudioFacade.Instance.StopMusic(0.5f);
    ambienceLoop.Stop();
    Time.timeScale = 1;
    if (Facades<FlowFacade>.Instance != null)
      Facades<FlowFacade>.Instance.FollowLink("QuitGame");
  }
}
