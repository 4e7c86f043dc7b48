/*
 * Builds Fruit Flinger's four screens (instructions, HUD, end of level, game over) under the GUI
 * loader while the first scene is built. It then registers FruitFlingerLevel under the name
 * "FruitFlinger", so loading that level builds the game world. Each screen goes into the caller's
 * list and stays inactive until the caller activates that whole list. The level is built under a
 * root from Level, which first clears any earlier game level. It stays inactive until its pool,
 * game manager, catapult and camera have their fields set, then wakes at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// FruitFlinger as its scene and screen prefabs hold it: the instructions, HUD, end-of-level and game-over
/// screens in the first scene, and the level (catapult, block spawn points, pool of blocks, baskets and time
/// targets, ground) built when it is loaded.
/// </summary>
public static partial class Scene
{
	static void FruitFlingerScreens(GUILoader loader, List<MonoBehaviour> screens)
	{
		FruitFlingerInstructions instructions = Screen<FruitFlingerInstructions>("FruitFlingerInstructions", loader);
		// The web and mobile help texts share one rectangle.
		instructions.webInstructions = Gui("FFWebHelp", instructions, 10, 20, 80, 40, "Drag back on the catapult with the mouse to aim, let go to fling the fruit.");
		instructions.mobileInstructions = Gui("FFHelp", instructions, 10, 20, 80, 40, "Drag back on the catapult to aim, let go to fling the fruit into the basket that takes it.");
		// The last string is the message sent on release, not a label, since Button sets no text:
		// this one calls Play on the instructions screen.
		instructions.playButton = Button("FFPlay", instructions, 40, 70, 20, 10, instructions, "Play");
		instructions.hutButton = Button("FFQuit", instructions, 20, 70, 20, 10, instructions, "Quit");
		instructions.continueButton = Button("FFContinue", instructions, 60, 70, 20, 10, instructions, "Unpause");
		screens.Add(instructions);

		FruitFlingerHUD hud = Screen<FruitFlingerHUD>("FruitFlingerHUD", loader);
		hud.bonusLetters = new GUIEd_Object[5];
		for (int i = 0; i < hud.bonusLetters.Length; i++)
		{
			// Substring picks one letter per slot, each 5 percent wide from x 30; for example, i =
			// 3 gives "U" at x 45.
			hud.bonusLetters[i] = Gui("FFBonus" + i, hud, 30 + i * 5, 2, 5, 6, "BONUS".Substring(i, 1));
		}
		// All three digits share one centred rectangle, held in the order 3, 2, 1.
		hud.countdown = new[] { Gui("FFCount3", hud, 45, 40, 10, 10, "3"), Gui("FFCount2", hud, 45, 40, 10, 10, "2"), Gui("FFCount1", hud, 45, 40, 10, 10, "1") };
		hud.timeLbl = Gui("FFTime", hud, 2, 2, 10, 6);
		hud.levelNumText = Gui("FFLevel", hud, 14, 2, 6, 6);
		hud.levelBar = Gui("FFLevelBar", hud, 60, 2, 30, 4);
		hud.penaltyNotice = Gui("FFPenalty", hud, 2, 10, 10, 6);
		GUIEd_Object mute = Button("FFMute", hud, 92, 90, 6, 8, hud, "onMute");
		// Both audio icons fill the mute button and overlap.
		hud.iconAudioOn = Gui("FFAudioOn", mute, 0, 0, 100, 100);
		hud.iconAudioOff = Gui("FFAudioOff", mute, 0, 0, 100, 100);
		Button("FFPause", hud, 92, 2, 6, 8, hud, "showPause");
		screens.Add(hud);

		FruitFlingerEndOfLevel endOfLevel = Screen<FruitFlingerEndOfLevel>("FruitFlingerEndOfLevel", loader);
		endOfLevel.levelReached = Gui("FFLevelReached", endOfLevel, 30, 30, 40, 10);
		endOfLevel.levelBest = Gui("FFLevelBest", endOfLevel, 30, 45, 40, 10);
		Button("FFNextLevel", endOfLevel, 40, 70, 20, 10, endOfLevel, "nextLevel");
		screens.Add(endOfLevel);

		FruitFlingerGameOver gameOver = Screen<FruitFlingerGameOver>("FruitFlingerGameOver", loader);
		gameOver.endCrystalsLbl = Gui("FFCrystals", gameOver, 30, 30, 40, 10);
		gameOver.endXpLbl = Gui("FFXP", gameOver, 30, 45, 40, 10);
		// The XP bar starts zero wide, measured in pixels while its other units stay in percent.
		gameOver.xpBar = Gui("FFXPBar", gameOver, 30, 60, 0, 4);
		gameOver.xpBar.widthunit = MeasurementUnit.Pixels;
		Button("FFQuitGame", gameOver, 20, 75, 20, 10, gameOver, "quit");
		Button("FFPlayAgain", gameOver, 60, 75, 20, 10, gameOver, "play");
		screens.Add(gameOver);

		// Loading the level name "FruitFlinger" calls FruitFlingerLevel through this entry.
		Application.levels["FruitFlinger"] = FruitFlingerLevel;
	}

	/// <summary>
	/// A block prefab with a child named Top two units above its origin, plus the block script.
	/// </summary>
	static GameObject Block(string name)
	{
		GameObject block = PlayerLoop.Prefab(name);
		Node("Top", block.transform).transform.localPosition = new Vector3(0, 2, 0);
		block.AddComponent<FruitFlingerBlocks>();
		return block;
	}

	/// <summary>
	/// A basket prefab whose goal point sits half a unit up with radius 1, and which names the one
	/// fruit it takes; Basket1 takes Fruit1, and so on.
	/// </summary>
	static GameObject Basket(string name, string fruit)
	{
		GameObject basket = PlayerLoop.Prefab(name);
		FruitFlingerBasket script = basket.AddComponent<FruitFlingerBasket>();
		basket.AddComponent<BoxCollider>();
		script.goalPoint = Node("Goal", basket.transform).transform;
		script.goalPoint.localPosition = new Vector3(0, 0.5f, 0);
		script.goalRadius = 1;
		script.validTrashName = fruit;
		return basket;
	}

	static void FruitFlingerLevel()
	{
		GameObject fruitFlinger = Level("FruitFlinger");
		// The root stays inactive so no script wakes before its fields are set.
		fruitFlinger.SetActive(false);
		Transform level = fruitFlinger.transform;

		GameObject target = PlayerLoop.Prefab("TargetTime");
		target.AddComponent<SphereCollider>().radius = 1;
		target.AddComponent<FruitFlingerTarget>();
		FruitFlingerObjectPool pool = Node("Pool", level).AddComponent<FruitFlingerObjectPool>();
		// The pool holds seven prefabs in this order: three blocks, three baskets, then the time
		// target.
		pool.prefabs = new[] { Block("Blocks1"), Block("Blocks8"), Block("Blocks9"), Basket("Basket1", "Fruit1"), Basket("Basket2", "Fruit2"), Basket("Basket3", "Fruit3"), target };

		FruitFlingerGameManager game = Node("Game", level).AddComponent<FruitFlingerGameManager>();
		game.groundPlane = Point("Ground", level, 0, 0, 0).gameObject;
		game.blockSpawnPoints = new[] { Point("BlockSpot1", level, -6, 0, 20).gameObject, Point("BlockSpot2", level, 0, 0, 24).gameObject, Point("BlockSpot3", level, 6, 0, 20).gameObject };
		// The clone gives baskets their own array, holding the same three spots the blocks use.
		game.basketSpawnpoints = (GameObject[])game.blockSpawnPoints.Clone();
		game.blockSpawnPatterns = new[] { new BlockSpawnPattern { name = "Row", blockSpawnPoints = game.blockSpawnPoints } };
		game.timeTargetSpawnPoints = new[] { Point("TargetSpot", level, 10, 3, 15).gameObject };

		// Point sets world positions, so Turn, Tilt, Cup and Release nest in that order but sit at
		// the given world coordinates.
		FruitFlingerCatapultManager catapult = Point("Catapult", level, 0, 0, 0).gameObject.AddComponent<FruitFlingerCatapultManager>();
		catapult.catapultLateralPivot = Point("Turn", catapult.transform, 0, 0, -1).gameObject;
		catapult.catapultVerticalPivot = Point("Tilt", catapult.catapultLateralPivot.transform, 0, 1, -1).gameObject;
		catapult.projectileSpawnPoint = Point("Cup", catapult.catapultVerticalPivot.transform, 0, 1, -1).gameObject;
		catapult.projectileExitPoint = Point("Release", catapult.catapultVerticalPivot.transform, 0, 1, 0).gameObject;
		// Limits per component: x from -60 to 0, y from -30 to 30, z held at 0.
		catapult.minCatapultValues = new Vector3(-60, -30, 0);
		catapult.maxCatpultValues = new Vector3(0, 30, 0);
		catapult.fruitPrefabs = new GameObject[4];
		for (int i = 0; i < catapult.fruitPrefabs.Length; i++)
		{
			// The fruit prefabs are named Fruit1 to Fruit4.
			catapult.fruitPrefabs[i] = PlayerLoop.Prefab("Fruit" + (i + 1));
			catapult.fruitPrefabs[i].AddComponent<FruitFlingerProjectile>();
			catapult.fruitPrefabs[i].AddComponent<SphereCollider>();
		}
		catapult.sceneCamera = Point("FruitFlingerCamera", level, 0, 5, -10).gameObject.AddComponent<Camera>();
		catapult.sceneCamera.gameObject.AddComponent<FruitFlingerCamera>();
		// Every script under the level wakes here, with all fields in place.
		fruitFlinger.SetActive(true);
	}
}
