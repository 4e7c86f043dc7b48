/*
 * Builds SelrorelRacer's screens and level in code. SelrorelRacerScreens creates the instructions,
 * HUD, end-of-level and game-over screens, adds each one to the given list, and registers
 * SelrorelRacerLevel under the level's name. SelrorelRacerLevel fills the TrackPool with pooled
 * river pieces, hazards and pickups, adds the TrackManager, and builds the boat that carries the
 * game manager and the camera. Copies, River and Floater are its helpers. River sets up a prefab's
 * spawn points before Copies clones it, so every pooled copy carries them.
 */
using System.Collections.Generic;
using GameTypes;
using PelbeZa;
using UnityEngine;

/// <summary>
/// SelrorelRacer as its scene and screen prefabs hold it: the instructions, HUD, end-of-level and game-over
/// screens in the first scene, and the level (boat with its swinging camera, track manager, pool of river
/// pieces, hazards and pickups) built when it is loaded.
/// </summary>
public static partial class Scene
{
	static void SelrorelRacerScreens(GUILoader loader, List<MonoBehaviour> screens)
	{
		SelrorelRacerInstructions instructions = Screen<SelrorelRacerInstructions>("SelrorelRacerInstructions", loader);
		// The web and mobile help texts share one rectangle and differ only in their text id.
		instructions.webInstructions = Gui("SRWebHelp", instructions, 10, 20, 80, 40);
		instructions.webInstructions.textid = "SelrorelRacer/WebHelp";
		instructions.mobileInstructions = Gui("SRHelp", instructions, 10, 20, 80, 40);
		instructions.mobileInstructions.textid = "SelrorelRacer/Help";
		instructions.playButton = Button("SRPlay", instructions, 40, 70, 20, 10, instructions, "play");
		instructions.hutButton = Button("SRQuit", instructions, 20, 70, 20, 10, instructions, "quit");
		instructions.continueButton = Button("SRContinue", instructions, 60, 70, 20, 10, instructions, "unpause");
		screens.Add(instructions);

		SelrorelRacerHUD hud = Screen<SelrorelRacerHUD>("SelrorelRacerHUD", loader);
		// Three life icons sit in a row 5 apart from x=2, at 2, 7 and 12.
		hud.lives = new GUIEd_Object[3];
		for (int i = 0; i < hud.lives.Length; i++)
		{
			hud.lives[i] = Gui("SRLife" + i, hud, 2 + i * 5, 2, 5, 6);
		}
		hud.bonusLetters = new GUIEd_Object[5];
		for (int i = 0; i < hud.bonusLetters.Length; i++)
		{
			// Each slot shows one letter of "TURBO": i=0 gives "T" at x=30, and i=4 gives "O" at
			// x=50.
			hud.bonusLetters[i] = Gui("SRLetter" + i, hud, 30 + i * 5, 2, 5, 6, "TURBO".Substring(i, 1));
		}
		// The three countdown digits share one rectangle.
		hud.countdown = new[] { Gui("SRCount1", hud, 45, 40, 10, 10, "1"), Gui("SRCount2", hud, 45, 40, 10, 10, "2"), Gui("SRCount3", hud, 45, 40, 10, 10, "3") };
		hud.levelNumText = Gui("SRLevel", hud, 20, 2, 6, 6);
		hud.levelBar = Gui("SRLevelBar", hud, 60, 2, 30, 4);
		hud.coinLbl = Gui("SRCoins", hud, 2, 10, 10, 6);
		GUIEd_Object mute = Button("SRMute", hud, 92, 90, 6, 8, hud, "onMute");
		// Both audio icons fill the whole mute button, so they lie over each other.
		hud.iconAudioOn = Gui("SRAudioOn", mute, 0, 0, 100, 100);
		hud.iconAudioOff = Gui("SRAudioOff", mute, 0, 0, 100, 100);
		Button("SRPause", hud, 92, 2, 6, 8, hud, "showPause");
		screens.Add(hud);

		SelrorelRacerEndOfLevel endOfLevel = Screen<SelrorelRacerEndOfLevel>("SelrorelRacerEndOfLevel", loader);
		endOfLevel.levelReached = Gui("SRLevelReached", endOfLevel, 30, 30, 40, 10);
		endOfLevel.levelBest = Gui("SRLevelBest", endOfLevel, 30, 45, 40, 10);
		Button("SRNextLevel", endOfLevel, 40, 70, 20, 10, endOfLevel, "nextLevel");
		screens.Add(endOfLevel);

		SelrorelRacerGameOver gameOver = Screen<SelrorelRacerGameOver>("SelrorelRacerGameOver", loader);
		gameOver.endCrystalsLbl = Gui("SRCrystals", gameOver, 30, 30, 40, 10);
		gameOver.endXpLbl = Gui("SRXP", gameOver, 30, 45, 40, 10);
		// The XP bar starts with zero width, and the next line measures that width in pixels.
		gameOver.xpBar = Gui("SRXPBar", gameOver, 30, 60, 0, 4);
		gameOver.xpBar.widthunit = MeasurementUnit.Pixels;
		Button("SRQuitGame", gameOver, 20, 75, 20, 10, gameOver, "quit");
		Button("SRPlayAgain", gameOver, 60, 75, 20, 10, gameOver, "play");
		screens.Add(gameOver);

		// Registers SelrorelRacerLevel as the builder for the "SelrorelRacer" level.
		Application.levels["SelrorelRacer"] = SelrorelRacerLevel;
	}

	/// <summary>
	/// Copies of a prefab, named as it is, inactive under the pool.
	/// </summary>
	static GameObject[] Copies(GameObject prefab, int count, Transform pool)
	{
		GameObject[] copies = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			copies[i] = (GameObject)Object.Instantiate(prefab);
			// Each copy keeps the prefab's exact name, without the "(Clone)" suffix that
			// Instantiate adds. TrackManager relies on this when it matches a laid piece to its
			// entry by trackPrefab.name.
			copies[i].name = prefab.name;
			copies[i].transform.parent = pool;
			// An inactive copy counts as a free one in the pool.
			copies[i].SetActive(false);
		}
		return copies;
	}

	static TrackPeice River(string name, TrackType start, TrackType end, bool safe, int frequency, Transform pool, params HazardType[] hazards)
	{
		GameObject prefab = PlayerLoop.Prefab(name);
		// Two pickup spots sit at x=-2, at z=5 and z=15 along the piece.
		Point("PickupSpot1", prefab.transform, -2, 0, 5).gameObject.AddComponent<TrackPickUpSpawner>();
		Point("PickupSpot2", prefab.transform, -2, 0, 15).gameObject.AddComponent<TrackPickUpSpawner>();
		for (int i = 0; i < hazards.Length; i++)
		{
			// Each listed hazard type gets one spot at x=2, placed 6 apart from z=4. RiverRocks'
			// three hazards give ROCK at z=4, LOG at z=10 and ROCK at z=16.
			Point("HazardSpot" + i, prefab.transform, 2, 0, 4 + i * 6).gameObject.AddComponent<TrackObstacleSpawner>().hazardType = hazards[i];
		}
		// Each piece gets ten pooled copies. The spawn points were added to the prefab first, so
		// every copy has them.
		return new TrackPeice { trackPrefab = prefab, startType = start, endType = end, isSafePeice = safe, frequency = frequency, instancePool = Copies(prefab, 10, pool) };
	}

	static GameObject Floater(string name)
	{
		GameObject prefab = PlayerLoop.Prefab(name);
		SphereCollider collider = prefab.AddComponent<SphereCollider>();
		// A trigger sphere of radius 1 reports overlaps without any physical contact response.
		collider.radius = 1;
		collider.isTrigger = true;
		return prefab;
	}

	static void SelrorelRacerLevel()
	{
		GameObject selrorelRacer = Level("SelrorelRacer");
		// The level stays inactive while it is built. Components added under it therefore wake
		// only at the final SetActive(true), after their fields have been set.
		selrorelRacer.SetActive(false);
		Transform level = selrorelRacer.transform;

		TrackPool pool = Node("TrackPool", level).AddComponent<TrackPool>();
		Transform free = pool.transform;
		// startType and endType chain the pieces: GorgeIn runs from river into gorge, and GorgeOut
		// runs back out. The frequencies are 3, 2, 1 and 1.
		pool.trackPeices = new[]
		{
			River("RiverStraight", TrackType.RIVER, TrackType.RIVER, true, 3, free),
			River("RiverRocks", TrackType.RIVER, TrackType.RIVER, false, 2, free, HazardType.ROCK, HazardType.LOG, HazardType.ROCK),
			River("GorgeIn", TrackType.RIVER, TrackType.GORGE, false, 1, free, HazardType.ROCK, HazardType.LOG),
			River("GorgeOut", TrackType.GORGE, TrackType.RIVER, true, 1, free)
		};
		GameObject rock = Floater("Rock"), log = Floater("Log");
		// At most 20 rocks and 10 logs can be out at once across all laid pieces.
		pool.hazards = new[]
		{
			new TrackObstacle { obstaclePrefab = rock, obstacleType = HazardType.ROCK, instancePool = Copies(rock, 20, free) },
			new TrackObstacle { obstaclePrefab = log, obstacleType = HazardType.LOG, instancePool = Copies(log, 10, free) }
		};
		GameObject coin = Floater("Coin"), buoy = Floater("LifeBuoy"), letter = Floater("Letter");
		// The Letter floaters serve as the AFTERBURNER pickups. There are 20 coins, 10 buoys and
		// 10 letters.
		pool.pickUps = new[]
		{
			new TrackPickUp { pickupPrefab = coin, pickUpType = PickUpType.COIN, instancePool = Copies(coin, 20, free) },
			new TrackPickUp { pickupPrefab = buoy, pickUpType = PickUpType.LIFE, instancePool = Copies(buoy, 10, free) },
			new TrackPickUp { pickupPrefab = letter, pickUpType = PickUpType.AFTERBURNER, instancePool = Copies(letter, 10, free) }
		};

		Node("Track", level).AddComponent<TrackManager>();

		GameObject boat = Node("Boat", level);
		// The kinematic rigidbody lets the boat's box collider receive trigger events from the
		// floaters, while physics never moves the boat itself.
		boat.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
		boat.AddComponent<Rigidbody>().isKinematic = true;
		Transform model = Node("BoatModel", boat.transform).transform;
		model.gameObject.AddComponent<BoatRocker>();
		Node("Bubbles", model).AddComponent<ParticleEmitter>().gameObject.AddComponent<BubbleEmitterController>();
		SelrorelRacerGameManager game = boat.AddComponent<SelrorelRacerGameManager>();
		game.speed = 20;
		game.levelPeices = 10;
		// With these chances a pickup spot rolls r. It gives a life for r<0.15, a letter for
		// r<0.5, a coin for r<0.9, and nothing otherwise. Each hazard spot fills with chance 0.6.
		game.settings = new SelrorelGameSettings { pickupSpawnChance = 0.4f, lifeSpawnChance = 0.15f, afterBurnerSpawnChance = 0.35f, hazardSpawnChance = 0.6f };
		game.cameraManager = Node("CameraPivot", boat.transform).AddComponent<SelrorelRacerCameraManager>();
		// The camera sits 5 up and 10 behind the pivot, which is a child of the boat.
		Point("RacerCamera", game.cameraManager.transform, 0, 5, -10).gameObject.AddComponent<Camera>();
		selrorelRacer.SetActive(true);
	}
}
