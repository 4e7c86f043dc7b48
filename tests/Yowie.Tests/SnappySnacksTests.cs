/*
 * Drives the Snappy Snacks game through its menus and checks its rules. The constructor goes from
 * the intro screen through the hub and games menu, seeds Unity's random generator and presses
 * Play, so every test starts on a fresh level-one sea. Most tests steer the player by writing
 * Input.mousePosition each frame in Chase. Chase sorts the other fish by their edge-to-edge gap
 * from Apart. ChaseFor wraps Chase to stop on a change in lives. Smaller, Bigger, Snake and
 * Harmful pick targets and dangers by type and by rank against the player's.
 */
using System;
using System.Linq;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class SnappySnacksTests : GameTest
{
	/// <summary>
	/// Controller of the running game, read once Play is pressed; it is fetched again after a quit
	/// and restart, as the last test does.
	/// </summary>
	SnappySnacksController game;

	/// <summary>
	/// xUnit builds a new instance for each fact, so this setup runs before every test.
	/// </summary>
	public SnappySnacksTests()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Hub");
		Facades<FlowFacade>.Instance.FollowLink("GamesMenu");
		Press("Game_SnappySnacks");
		WaitFor(() => Location == "SnappySnacksHUD" && Gui("SSPlay").isReallyInteractive);
		// Fixes the random sequence just before Play so the sea spawns alike each run; the enemy
		// counts and ranks asserted below depend on it.
		UnityEngine.Random.InitState(7);
		Press("SSPlay");
		game = SnappySnacksController.Instance;
		Frames();
	}

	static Transform Player
	{
		get { return SSPlayerController.Instance.transform; }
	}

	/// <summary>
	/// Gap between the fish's edge and the player's edge in the screen plane. The scale drops z,
	/// then both collision radii are taken off the centre distance. For example, centres 1.5 apart
	/// with radii 0.4 and 0.3 give 0.8, and a negative result means they overlap.
	/// </summary>
	static float Apart(SnappySnacksFish fish)
	{
		return Vector3.Scale(fish.transform.position - Player.position, new Vector3(1, 1, 0)).magnitude - fish.collisionRadius - SSPlayerController.Instance.collisionRadius;
	}

	/// <summary>
	/// Each frame, points where the fish swims to reach the nearest creature that matches, or away from a near one to avoid, until done;
	/// the pointer keeps to the middle of the screen, clear of the border that holds the fish in view, which sways with the camera.
	/// </summary>
	static bool Chase(Func<SnappySnacksFish, bool> which, Func<SnappySnacksFish, bool> avoid, Func<bool> done, int frames = 3000)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			// Every fish but the player, nearest first, so the FirstOrDefault calls below pick the
			// closest target and the closest danger.
			SnappySnacksFish[] sea = UnityEngine.Object.FindObjectsOfType<SnappySnacksFish>().Where(f => f != SSPlayerController.Instance).OrderBy(Apart).ToArray();
			SnappySnacksFish target = sea.FirstOrDefault(which), danger = sea.FirstOrDefault(avoid);
			// Fleeing wins over chasing. Within 0.5 of a danger, the aim is the player's position
			// mirrored away from it: player at x 0 and danger at x 1 give x -1. With no target,
			// aiming at the player holds it still.
			Vector3 aim = danger != null && Apart(danger) < 0.5f ? 2 * Player.position - danger.transform.position : target != null ? target.transform.position : Player.position;
			// Puts the aim at the camera's z plus cameraDistance before projecting, so the x and y
			// are turned into screen coordinates at that depth.
			aim.z = SnappyCamera.Instance.transform.position.z + SnappyCamera.Instance.cameraDistance;
			Vector3 at = SnappyCamera.Instance.camera.WorldToScreenPoint(aim);
			// On a 1000-pixel-wide screen, an aim projected at x 950 is clamped to 700.
			Input.mousePosition = new Vector3(Mathf.Clamp(at.x, Screen.width * 0.3f, Screen.width * 0.7f), Mathf.Clamp(at.y, Screen.height * 0.3f, Screen.height * 0.7f), 0);
			Frames();
		}
		// Checked again after the loop, so a run that used up all its frames still reports whether
		// the last frame met the condition.
		return done();
	}

	/// <summary>
	/// Chases what matches until the lives change by the step, the fish touching one of them when it must.
	/// </summary>
	bool ChaseFor(Func<SnappySnacksFish, bool> which, Func<SnappySnacksFish, bool> avoid, int step, bool touching = true)
	{
		// The lives are read again every frame, so only a change of exactly step within one frame
		// counts. For example, with step -1, 3 to 2 counts, but a gain and a loss spread over
		// frames do not.
		int lives = game.lives;
		bool changed = false;
		return Chase(which, avoid, () =>
		{
			// changed is sticky: once set it stays true. With touching set, the change must come
			// while a matching creature is within 0.2 of the player, so a life lost to something
			// else does not end the chase.
			changed |= game.lives == lives + step && (!touching || UnityEngine.Object.FindObjectsOfType<SnappySnacksFish>().Where(which).Any(f => Apart(f) < 0.2f));
			lives = game.lives;
			return changed;
		});
	}

	/// <summary>
	/// Only enemies count, and an equal rank counts as bigger, so the player never targets a fish
	/// of its own rank.
	/// </summary>
	static bool Smaller(SnappySnacksFish fish)
	{
		return fish is SSEnemyController && fish.rank < SSPlayerController.Instance.rank;
	}

	static bool Bigger(SnappySnacksFish fish)
	{
		return fish is SSEnemyController && fish.rank >= SSPlayerController.Instance.rank;
	}

	static bool Snake(SnappySnacksFish fish)
	{
		return fish is SnappySnacksSnake;
	}

	static bool Harmful(SnappySnacksFish fish)
	{
		return Bigger(fish) || Snake(fish);
	}

	[Fact]
	public void TheLevelsLoadAndPlaySpawnsThePlayerInASeaBalancedBySize()
	{
		Assert.Equal(new[] { 1, 2, 3 }, game.levels.ToArray().Select(l => l.levelNumber));
		Assert.Equal(2, game.levels[0].hazardList.Count);
		Assert.Equal(0, game.levels[1].hazardList.Count);
		Assert.Equal(3, game.levels[1].playerSizeLevels.Count);
		Assert.Equal(1, SSPlayerController.Instance.rank);
		// With the seeded spawn, six enemies appear, four of them below the starting player rank
		// of 1.
		WaitFor(() => UnityEngine.Object.FindObjectsOfType<SSEnemyController>().Length == 6);
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<SSEnemyController>().Count(f => f.rank < 1));
	}

	[Fact]
	public void ThePlayerFishAndTheCameraFollowThePointer()
	{
		Camera view = SnappyCamera.Instance.camera;
		float cameraX = view.transform.position.x;
		Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height * 0.3f, 0);
		Frames(90);
		Vector3 seen = view.WorldToScreenPoint(Player.position);
		Assert.InRange(seen.x, Screen.width * 0.65f, Screen.width * 0.85f);
		Assert.InRange(seen.y, Screen.height * 0.2f, Screen.height * 0.4f);
		Assert.True(view.transform.position.x > cameraX + 0.5f);
		Input.mousePosition = new Vector3(Screen.width * 0.25f, Screen.height * 0.6f, 0);
		Frames(90);
		seen = view.WorldToScreenPoint(Player.position);
		Assert.InRange(seen.x, Screen.width * 0.15f, Screen.width * 0.35f);
		Assert.InRange(seen.y, Screen.height * 0.5f, Screen.height * 0.7f);
	}

	[Fact]
	public void EatingSmallerFishScoresAndGrowsThePlayerAndTheCameraZoomsOut()
	{
		Assert.InRange(SnappyCamera.Instance.transform.position.z, -3.6f, -2.4f);
		// The first bite scores 5 and leaves the size index at 0; growing to index 1 then needs 10
		// food points.
		Assert.True(Chase(Smaller, Harmful, () => game.score > 0));
		Assert.Equal(5, game.score);
		Assert.Equal(0, game.currentPlayerSizeIndex);
		Assert.True(Chase(Smaller, Harmful, () => game.currentPlayerSizeIndex == 1));
		Assert.Equal(10, game.foodPoints);
		Assert.Equal(2, SSPlayerController.Instance.rank);
		// Chases nothing and flees everything for 90 frames. This gives the camera time to zoom
		// out while the size stays at index 1.
		Chase(f => false, f => true, () => false, 90);
		Assert.Equal(1, game.currentPlayerSizeIndex);
		Assert.True(SnappyCamera.Instance.transform.position.z < -4f);
	}

	[Fact]
	public void ABiggerFishOrTheSnakeCostsALifeWithAMomentOfInvincibilityAndTheTurtlesCrystalGivesOne()
	{
		// Smaller fish and the snake are avoided, so the lost life can only come from a bigger
		// fish.
		Assert.True(ChaseFor(Bigger, f => Smaller(f) || Snake(f), -1));
		Assert.Equal(2, game.lives);
		Assert.False(Gui("SSLife2").visible);
		Assert.True(SSPlayerController.Instance.isInvincible());
		// Keeps chasing bigger fish for 60 frames; lives staying at 2 shows the invincibility.
		Assert.False(Chase(Bigger, f => Smaller(f) || Snake(f), () => game.lives < 2, 60));
		// touching is off for the crystal, so any one-frame gain of one life ends the chase.
		Assert.True(ChaseFor(f => f is SnappySnacksCrystal, f => f is SSEnemyController || Snake(f), 1, false));
		Assert.True(ChaseFor(Snake, f => f is SSEnemyController, -1));
	}

	[Fact]
	public void TheLevelCompletesWhenItsFoodIsEatenAndTheNextLevelStarts()
	{
		// Eating only smaller fish until the complete screen shows; the player object is gone at
		// that point.
		Assert.True(Chase(Smaller, Harmful, () => Gui("SSComplete").visible));
		Assert.True(game.foodPoints >= 20);
		Assert.True(SSPlayerController.Instance == null);
		Assert.Equal("2", Gui("SSLevelReached").guiText);
		Frames(60);
		Press("SSNextLevel");
		Assert.False(Gui("SSComplete").visible);
		Assert.Equal(1, game.level);
		Assert.Equal("2", Gui("SSLevel").guiText);
		Assert.NotNull(SSPlayerController.Instance);
		Assert.Equal(60, game.totalFoodPointsForCompletion);
	}

	[Fact]
	public void LosingTheLastLifeShowsFailedAwardsAndSavesAndPlayAgainStartsOver()
	{
		// Registers while the game is paused, so the result saved when the game ends is stored
		// under the account with id 1 in the test service.
		Press("SSPause");
		Ranger.Instance.Username = "fin";
		Facades<WebServiceFacade>.Instance.register(null, null, Ranger.Instance, "pw", "");
		WaitFor(() => Facades<WebServiceFacade>.Instance.IsSignedIn);
		Press("SSContinue");
		// Avoids smaller fish and crystals, so neither food nor an extra life delays losing every
		// life.
		Assert.True(Chase(Bigger, f => Smaller(f) || f is SnappySnacksCrystal, () => Gui("SSFailed").visible));
		Assert.Equal(0, game.lives);
		// The awards expected are those for level index 0, where the game ended.
		int crystals = GameDefines.GlobalDefines.getCrystalsForLevel(0), xp = GameDefines.GlobalDefines.getXPForLevel(0);
		Assert.Equal(crystals.ToString(), Gui("SSCrystals").guiText);
		Assert.Equal("+" + xp, Gui("SSXP").guiText);
		Assert.Equal(xp, Ranger.Instance.xp);
		// Waits until the saved games data for that account holds a SnappySnacks entry of 1.
		WaitFor(() => service.Rangers["1"]["games"].Contains("\"SnappySnacks\":1"));
		Frames(60);
		Press("SSPlayAgain");
		Assert.Equal(3, game.lives);
		Assert.Equal(0, game.level);
		Assert.NotNull(SSPlayerController.Instance);
	}

	[Fact]
	public void TheHudShowsLivesLevelAndSizeArrowsAndPausesHelpsMutesAndQuits()
	{
		Assert.True(Gui("SSLife2").visible && Gui("SSHud").visible);
		Assert.Equal("1", Gui("SSLevel").guiText);
		Rect bar = Gui("SSSizeBar").screenBounds;
		// When full, the size bar spans 30% of the HUD width, and the arrows sit at a quarter and
		// a half of it. With a 1000-pixel HUD, full is 300 and arrow one is centred 75 pixels
		// right of the bar's left edge.
		float full = Gui("SSHud").screenBounds.width * 0.3f;
		Assert.Equal(0, bar.width);
		Assert.Equal(bar.x + full * 0.25f, Gui("SSArrow1").screenBounds.center.x, 1);
		Assert.Equal(bar.x + full * 0.5f, Gui("SSArrow2").screenBounds.center.x, 1);
		// Changes arrow one's anchor; after the restart below, its centre must be back where it
		// started.
		Gui("SSArrow1").anchorModeH = AnchorMode.Center;
		Assert.True(Chase(Smaller, Harmful, () => game.foodPoints > 0));
		// The bar grows in proportion to food eaten: for example, 5 of 20 points on a 300-pixel
		// bar gives 75.
		Assert.Equal(full * game.foodPoints / game.totalFoodPointsForCompletion, Gui("SSSizeBar").screenBounds.width, 1);
		// There are no exterior player controls during the game; after quitting, exactly one must
		// be back.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<ExteriorPlayerControls>());
		Press("SSMute");
		Assert.True(AudioFacade.Instance.muted && Gui("SSAudioOff").visible && !Gui("SSAudioOn").visible);
		Press("SSMute");
		Assert.False(AudioFacade.Instance.muted);
		Press("SSPause");
		Assert.True(Gui("SSPaused").visible);
		Vector3 at = Player.position;
		Frames(30);
		Assert.Equal(at, Player.position);
		Press("SSContinue");
		Assert.False(Gui("SSPaused").visible);
		Press("SSHelp");
		Assert.True(Gui("SSHelpPopup").visible);
		Assert.Equal(0, Time.timeScale);
		Press("SSHelpContinue");
		Assert.Equal(1, Time.timeScale);
		Press("SSPause");
		// Marks the log length before quitting, so only the log text from the quit and the second
		// game is searched for errors.
		int quit = log.ToString().Length;
		Press("SSPauseQuit");
		WaitFor(() => Location == "Hub");
		Frames(10);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<SnappySnacksFish>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ExteriorPlayerControls>());
		Facades<FlowFacade>.Instance.FollowLink("GamesMenu");
		Press("Game_SnappySnacks");
		WaitFor(() => Location == "SnappySnacksHUD" && Gui("SSPlay").isReallyInteractive);
		Press("SSPlay");
		WaitFor(() => UnityEngine.Object.FindObjectsOfType<SSEnemyController>().Length == 6);
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<SSEnemyController>().Count(f => f.rank < 1));
		Assert.Equal(bar.x + full * 0.25f, Gui("SSArrow1").screenBounds.center.x, 1);
		// Fetched again after restarting, so the checks below read the current controller.
		game = SnappySnacksController.Instance;
		Assert.True(Chase(Smaller, Harmful, () => game.foodPoints > 0));
		Assert.Equal(full * game.foodPoints / game.totalFoodPointsForCompletion, Gui("SSSizeBar").screenBounds.width, 1);
		Assert.DoesNotContain("Error: ", log.ToString().Substring(quit));
	}
}
