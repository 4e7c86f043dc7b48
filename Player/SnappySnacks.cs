/*
 * Builds SnappySnacks in code. SnappySnacksScreens makes one HUD screen that holds the top bar and
 * five popups: intro, complete, failed, pause and help. The popup buttons name HUD messages. It
 * then maps both SnappySnacks level names to SnappySnacksSea. That builder prepares the creature
 * prefabs through Creature, which adds properties only to a prefab that lacks them. It then
 * creates the controller with its level data, movement bounds and enemy list, and adds the camera.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SnappySnacks as its scene and screen prefabs hold it: the HUD screen with its popups in the first scene, and the
/// sea (game controller, camera, and the fish, snake, turtle and crystal prefabs that the levels file names) built when it is loaded.
/// </summary>
public static partial class Scene
{
	static void SnappySnacksScreens(GUILoader loader, List<MonoBehaviour> screens)
	{
		SnappySnacksHUD hud = Screen<SnappySnacksHUD>("SnappySnacksHUD", loader);
		// This is the top bar. The labels, icons and letters that follow are placed inside it
		// rather than in the screen.
		hud.hud = Gui("SSHud", hud, 0, 0, 78, 12);
		Gui("SSLevelLabel", hud.hud, 2, 20, 8, 60).textid = "SnappySnacks/Level";
		hud.levelValueText = Gui("SSLevel", hud.hud, 10, 20, 4, 60);
		Gui("SSLivesLabel", hud.hud, 16, 20, 8, 60).textid = "SnappySnacks/Lives";
		hud.lives = new GUIEd_Object[3];
		for (int i = 0; i < hud.lives.Length; i++)
		{
			// Three life icons sit 4 apart from x=24, at 24, 28 and 32.
			hud.lives[i] = Gui("SSLife" + i, hud.hud, 24 + i * 4, 20, 3, 60);
		}
		hud.sizeIncreaseBar = Gui("SSSizeBar", hud.hud, 40, 20, 30, 30);
		// Both size arrows start at the same spot.
		hud.sizeIncreaseArrow1 = Gui("SSArrow1", hud.hud, 40, 55, 2, 40);
		hud.sizeIncreaseArrow2 = Gui("SSArrow2", hud.hud, 40, 55, 2, 40);
		hud.yowieWordCharArray = new GUIEd_Object[5];
		for (int i = 0; i < hud.yowieWordCharArray.Length; i++)
		{
			// Each slot shows one letter of "YOWIE": i=0 gives "Y" at x=72, and i=4 gives "E" at
			// x=84.
			hud.yowieWordCharArray[i] = Gui("SSYowie" + i, hud.hud, 72 + i * 3, 20, 3, 60, "YOWIE".Substring(i, 1));
		}
		hud.bonusText = Gui("SSBonus", hud, 72, 12, 15, 5, "Yowie bonus");
		hud.muteButton = Button("SSMute", hud, 86, 2, 6, 8, hud, "onMute");
		hud.iconAudioOn = Gui("SSAudioOn", hud.muteButton, 0, 0, 100, 100);
		hud.iconAudioOff = Gui("SSAudioOff", hud.muteButton, 0, 0, 100, 100);
		hud.pauseButton = Button("SSPause", hud, 93, 2, 6, 8, hud, "showPause");
		Button("SSHelp", hud.hud, 102, 17, 8, 67, hud, "showHelp");
		hud.yowiePopup = Gui("SSYowiePopup", hud, 2, 60, 15, 35);

		// Every popup uses the same 20,20,60,60 rectangle, with its buttons along the bottom.
		hud.popUp_Intro = Gui("SSIntro", hud, 20, 20, 60, 60);
		Gui("SSIntroText", hud.popUp_Intro, 5, 5, 90, 60).textid = "SnappySnacks/PopUpBodyNewGame";
		Button("SSPlay", hud.popUp_Intro, 55, 75, 40, 20, hud, "play").textid = "SnappySnacks/PopUpPlayButton";
		Button("SSIntroQuit", hud.popUp_Intro, 5, 75, 40, 20, hud, "quit").textid = "SnappySnacks/PopUpMenuButton";

		hud.popUp_Complete = Gui("SSComplete", hud, 20, 20, 60, 60);
		Gui("SSCompleteText", hud.popUp_Complete, 5, 5, 90, 30).textid = "SnappySnacks/PopUpBodyYouWin";
		hud.levelReached = Gui("SSLevelReached", hud.popUp_Complete, 5, 40, 40, 15);
		hud.levelBest = Gui("SSLevelBest", hud.popUp_Complete, 55, 40, 40, 15);
		Button("SSNextLevel", hud.popUp_Complete, 55, 75, 40, 20, hud, "nextLevel").textid = "SnappySnacks/PopUpNextLevelButton";
		Button("SSCompleteQuit", hud.popUp_Complete, 5, 75, 40, 20, hud, "quit").textid = "SnappySnacks/PopUpMenuButton";

		hud.popUp_Failed = Gui("SSFailed", hud, 20, 20, 60, 60);
		Gui("SSFailedText", hud.popUp_Failed, 5, 5, 90, 30).textid = "SnappySnacks/PopUpBodyLose";
		hud.endCrystals = Gui("SSCrystals", hud.popUp_Failed, 5, 40, 40, 15);
		hud.endXp = Gui("SSXP", hud.popUp_Failed, 55, 40, 40, 15);
		// The XP bar starts with zero width, and the next line measures that width in pixels.
		hud.popUp_FailedBar = Gui("SSXPBar", hud.popUp_Failed, 5, 60, 0, 5);
		hud.popUp_FailedBar.widthunit = MeasurementUnit.Pixels;
		Button("SSPlayAgain", hud.popUp_Failed, 55, 75, 40, 20, hud, "play").textid = "SnappySnacks/PopUpPlayAgainButton";
		Button("SSFailedQuit", hud.popUp_Failed, 5, 75, 40, 20, hud, "quit").textid = "SnappySnacks/PopUpMenuButton";

		hud.popUp_Pause = Gui("SSPaused", hud, 20, 20, 60, 60);
		Gui("SSPausedTitle", hud.popUp_Pause, 5, 5, 90, 15).textid = "SnappySnacks/PopUpTitle";
		Gui("SSPausedText", hud.popUp_Pause, 5, 25, 90, 30).textid = "SnappySnacks/Paused";
		Button("SSContinue", hud.popUp_Pause, 55, 75, 40, 20, hud, "unpause").textid = "SnappySnacks/Continue";
		Button("SSPauseQuit", hud.popUp_Pause, 5, 75, 40, 20, hud, "quit").textid = "SnappySnacks/PopUpMenuButton";

		hud.popUp_Help = Gui("SSHelpPopup", hud, 20, 20, 60, 60);
		// The help popup reuses the new-game body text. Its button sends "unpause", just as the
		// pause popup's does.
		Gui("SSHelpText", hud.popUp_Help, 5, 5, 90, 60).textid = "SnappySnacks/PopUpBodyNewGame";
		Button("SSHelpContinue", hud.popUp_Help, 30, 75, 40, 20, hud, "unpause").textid = "SnappySnacks/Continue";
		screens.Add(hud);

		Application.levels["SnappySnacks"] = SnappySnacksSea;
		// Both level names build the same sea.
		Application.levels["SnappySnacks_Environment"] = SnappySnacksSea;
	}

	/// <summary>
	/// A creature's prefab: a blank placeholder (art) carrying the properties the game reads, one collision point at its centre.
	/// </summary>
	static GameObject Creature(string name, int rank, float radius, int food)
	{
		// The components are added to the loaded prefab itself, not to an instance of it.
		GameObject fish = (GameObject)Resources.Load(name);
		// If the prefab already has FishProperties, the rank, radius and food arguments are
		// ignored and the prefab is returned unchanged.
		if (fish.GetComponent<FishProperties>() == null)
		{
			fish.AddComponent<MeshRenderer>();
			FishProperties properties = fish.AddComponent<FishProperties>();
			properties.rank = rank;
			properties.collisionRadius = radius;
			// Food and score points take the same value, for example 20 for the grouper.
			properties.foodPoints = properties.scorePoints = food;
			// The creature has a single collision point at its own centre.
			properties.collisionPoints = new[] { fish.transform };
		}
		return fish;
	}

	static void SnappySnacksSea()
	{
		GameObject snappySnacks = Level("SnappySnacks");
		// The level stays inactive while it is built, so the controller and camera wake only after
		// their fields are set.
		snappySnacks.SetActive(false);
		Transform sea = snappySnacks.transform;

		// The player sizes rank 1 to 3, with radii 0.3, 0.45 and 0.6 and no food value. Their
		// returned prefabs are not kept here.
		Creature("SSPlayerSmall", 1, 0.3f, 0);
		Creature("SSPlayerMedium", 2, 0.45f, 0);
		Creature("SSPlayerLarge", 3, 0.6f, 0);
		GameObject snake = Creature("SSSnake", 0, 0.3f, 0);
		// The snake component also marks that the snake, crystal and turtle are already set up, so
		// later builds skip this block.
		if (snake.GetComponent<SnappySnacksSnake>() == null)
		{
			snake.AddComponent<SnappySnacksSnake>();
			GameObject crystal = Creature("SSCrystal", 0, 0.3f, 0);
			crystal.AddComponent<SnappySnacksCrystal>();
			// The turtle's pickup to drop is the crystal prefab.
			Creature("SSTurtle", 0, 0.5f, 0).AddComponent<SnappyTurtle>().pickupToDrop = crystal;
		}

		SnappySnacksController game = Node("Game", sea).AddComponent<SnappySnacksController>();
		game.levelsJson = (TextAsset)Resources.Load("SnappySnacksLevels");
		// The player is kept within x -9..9 and y -4..4, since Rect takes x, y, width and height.
		game.playerMovementBounds = new Rect(-9, -4, 18, 8);
		// Enemy rank and size rise together, from the minnow (rank 0, radius 0.2, worth 5) to the
		// grouper (rank 3, radius 0.6, worth 20).
		game.enemies = new[] { Creature("SSMinnow", 0, 0.2f, 5), Creature("SSSardine", 1, 0.3f, 10), Creature("SSSnapper", 2, 0.45f, 15), Creature("SSGrouper", 3, 0.6f, 20) };
		// The camera sits 5 units back from the sea's origin.
		Point("SnappyCamera", sea, 0, 0, -5).gameObject.AddComponent<Camera>().gameObject.AddComponent<SnappyCamera>();
		snappySnacks.SetActive(true);
	}
}
