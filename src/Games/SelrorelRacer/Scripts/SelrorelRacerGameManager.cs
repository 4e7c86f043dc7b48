using UnityEngine;
using PelbeZa;
using GameTypes;

/// <summary>
/// The boat race, on the boat: sails it along the track once the intro camera has swung round, steered across the
/// river by the pointer held to one side, counts the pickups it takes, takes a life on a hazard, ends the level at
/// its track's end and the game when the lives run out.
/// </summary>
public class SelrorelRacerGameManager : MonoBehaviour
{
	public static SelrorelRacerGameManager Instance;

	private const int START_LIVES = 3;
	private const int AFTERBURNER_LETTERS = 5;
	private const float AFTERBURNER_TIME = 5;
	private const int LEVEL_PEICES_ADDED = 2;

	public SelrorelGameSettings settings = new SelrorelGameSettings();
	public SelrorelRacerCameraManager cameraManager;
	public float speed = 10;
	// Sideways speed while the pointer is held to one side, within the river's width
	public float steerSpeed = 6;
	public float riverWidth = 8;
	// Track pieces from the start line to the end of the first level
	public int levelPeices = 10;

	private bool isMoving = false;
	private bool isLevelOver = false;
	private float afterburnerTimer = 0;

	// The level played, from 1
	public int level { get; private set; }
	// The levels done
	public int gameLevel { get { return level - 1; } }
	public int numLives { get; private set; }
	public bool isPlayingGame { get; private set; }
	public int pickupsCollected { get; private set; }
	// Afterburner letters lit
	public int afterburner { get; private set; }

	void Awake()
	{
		Instance = this;
		settings.storeValues();
		AudioFacade.Instance.StartMusic("mu_selrorel_racer");
		Application.targetFrameRate = 60;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void startGame()
	{
		level = 1;
		numLives = START_LIVES;
		pickupsCollected = 0;
		afterburner = 0;
		isPlayingGame = true;
		startLevel();
	}

	private void startLevel()
	{
		isMoving = false;
		settings.restoreValues();
		transform.position = TrackManager.Instance.transform.position;
		TrackManager.Instance.reset();
		cameraManager.startRotating();
	}

	public void startMoving()
	{
		isMoving = true;
	}

	public void pauseGame()
	{
		Time.timeScale = 0;
	}

	public void resumeGameplay()
	{
		Time.timeScale = 1;
		if (isLevelOver)
		{
			isLevelOver = false;
			level++;
			startLevel();
		}
	}

	public float getLevelProgress()
	{
		TrackManager track = TrackManager.Instance;
		return Mathf.Clamp01((track.currentPeice - track.roughInPeices + track.trackProgressDecimal) / (levelPeices + (level - 1) * LEVEL_PEICES_ADDED));
	}

	void Update()
	{
		if (!isPlayingGame || !isMoving)
		{
			return;
		}
		transform.position += Vector3.forward * speed * (afterburnerTimer > 0 ? 2 : 1) * Time.deltaTime;
		if (Input.GetMouseButton(0))
		{
			Vector3 position = transform.position + Vector3.right * Mathf.Sign(Input.mousePosition.x - Screen.width / 2f) * steerSpeed * Time.deltaTime;
			float centre = TrackManager.Instance.transform.position.x;
			position.x = Mathf.Clamp(position.x, centre - riverWidth / 2, centre + riverWidth / 2);
			transform.position = position;
		}
		if (afterburnerTimer > 0)
		{
			afterburnerTimer -= Time.deltaTime;
			if (afterburnerTimer <= 0)
			{
				stopAfterburner();
			}
		}
		if (getLevelProgress() >= 1)
		{
			completeLevel();
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (!isMoving)
		{
			return;
		}
		foreach (TrackPickUp pickUp in TrackPool.Instance.pickUps)
		{
			if (pickUp.pickupPrefab.name == other.name)
			{
				other.gameObject.SetActive(false);
				collect(pickUp.pickUpType);
				return;
			}
		}
		foreach (TrackObstacle hazard in TrackPool.Instance.hazards)
		{
			if (hazard.obstaclePrefab.name == other.name)
			{
				other.gameObject.SetActive(false);
				numLives--;
				if (numLives <= 0)
				{
					endGame();
				}
				return;
			}
		}
	}

	private void collect(PickUpType type)
	{
		switch (type)
		{
		case PickUpType.COIN:
			pickupsCollected++;
			break;
		case PickUpType.LIFE:
			numLives = Mathf.Min(numLives + 1, START_LIVES);
			break;
		case PickUpType.AFTERBURNER:
			if (afterburnerTimer > 0)
			{
				break;
			}
			afterburner++;
			if (afterburner == AFTERBURNER_LETTERS)
			{
				afterburnerTimer = AFTERBURNER_TIME;
				SelrorelRacerHUD.Instance.startRainbow();
			}
			break;
		}
	}

	private void stopAfterburner()
	{
		afterburnerTimer = 0;
		afterburner = 0;
		SelrorelRacerHUD.Instance.stopRainbow();
	}

	private void completeLevel()
	{
		isMoving = false;
		isLevelOver = true;
		settings.clear();
		if (afterburnerTimer > 0)
		{
			stopAfterburner();
		}
		SelrorelRacerHUD.Instance.endOfLevel();
	}

	private void endGame()
	{
		isMoving = false;
		isPlayingGame = false;
		settings.clear();
		if (afterburnerTimer > 0)
		{
			stopAfterburner();
		}
		SelrorelRacerHUD.Instance.gameOver();
	}
}
