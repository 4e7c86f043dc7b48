/*
 * Plays the Selrorel Racer game through its menus with simulated pointer holds. The constructor
 * opens the instructions from the hub's games menu, seeds Unity's random generator with 2, starts
 * the race and keeps the game manager. Boat and Across read the manager's z and x position, and
 * Laid finds pieces and named objects under the track. Sail waits for a named object ahead of the
 * boat and SteerOnto steers into it, so tests can hit chosen pickups and hazards in sequence.
 */
using System.Collections.Generic;
using System.Linq;
using GameTypes;
using Highwire.FlowSystem;
using PelbeZa;
using UnityEngine;
using Xunit;

public class SelrorelRacerTests : GameTest
{
	SelrorelRacerGameManager game;

	public SelrorelRacerTests()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Hub");
		Facades<FlowFacade>.Instance.FollowLink("GamesMenu");
		Press("Game_SelrorelRacer");
		WaitFor(() => Location == "SelrorelRacerInstructions" && Gui("SRPlay").isReallyInteractive);
		Assert.StartsWith("Race the boat", Gui("SRHelp").guiText);
		Random.InitState(2);
		Press("SRPlay");
		Assert.Equal("SelrorelRacerHUD", Location);
		game = SelrorelRacerGameManager.Instance;
		Assert.True(game.isPlayingGame);
	}

	static float Boat
	{
		get { return SelrorelRacerGameManager.Instance.transform.position.z; }
	}

	static GameObject[] Laid(string name = null)
	{
		Transform track = TrackManager.Instance.transform;
		// With no name it returns only the track's direct children, the laid pieces; with a name
		// it returns every descendant of that name, such as pickups inside pieces.
		return track.GetComponentsInChildren<Transform>().Select(t => t.gameObject).Where(g => name == null ? g.transform.parent == track : g.name == name).ToArray();
	}

	static float Across
	{
		get { return SelrorelRacerGameManager.Instance.transform.position.x; }
	}

	static GameObject Sail(params string[] names)
	{
		// Waits until the boat has moved and an object with one of the names is more than five
		// units ahead, then returns the first such object, searching the names in the order given.
		WaitFor(() => Boat > 0 && names.Any(n => Laid(n).Any(g => g.transform.position.z > Boat + 5)));
		return names.SelectMany(n => Laid(n)).First(g => g.transform.position.z > Boat + 5);
	}

	static void Hold(float side)
	{
		// Presses at the left screen edge when the target x is left of the boat and at the right
		// edge otherwise, always at mid height; Hold(0) therefore steers back toward the centre
		// line.
		Pointer(new Vector2(side < Across ? 0 : Screen.width, Screen.height / 2), true);
	}

	// Holds the pointer to the thing's side when it is just ahead, until the boat takes it, then back to mid-river
	// while the race goes on
	void SteerOnto(GameObject thing)
	{
		WaitFor(() => thing.transform.position.z < Boat + 3);
		Hold(thing.transform.position.x);
		WaitFor(() => !thing.activeInHierarchy);
		Hold(0);
		// The race may end when the thing taken costs the last life, so the wait also stops once
		// play ends.
		WaitFor(() => Mathf.Abs(Across) < 0.1f || !game.isPlayingGame);
		Pointer(new Vector2(0, Screen.height / 2), false);
	}

	[Fact]
	public void TheCameraSwingsRoundThenTheCountdownRunsAndTheBoatSailsAlongATrackLaidAheadAndTakenBack()
	{
		Transform pivot = game.cameraManager.transform;
		TrackPeice[] kinds = TrackPool.Instance.trackPeices;
		Frames(100);
		// After 100 steps the camera pivot is still swinging, between 45 and 65 degrees, and the
		// boat has not moved.
		Assert.InRange(pivot.eulerAngles.y, 45f, 65f);
		Assert.Equal(0f, Boat);
		Assert.Equal(5, Laid().Length);
		Assert.Equal(TrackType.RIVER, kinds.First(k => k.trackPrefab.name == Laid()[0].name).startType);
		// The first five pieces are all safe and begin with river; the test only waits for an
		// unsafe piece once sailing is under way.
		Assert.All(Laid(), p => Assert.True(kinds.First(k => k.trackPrefab.name == p.name).isSafePeice));
		WaitFor(() => Boat > 0);
		Assert.Equal(0f, pivot.eulerAngles.y);
		WaitFor(() => Gui("SRCount3").visible && !Gui("SRCount2").visible);
		WaitFor(() => Gui("SRCount1").visible);
		WaitFor(() => !SelrorelRacerHUD.DO_COUNTDOWN_FLAG && !Gui("SRCount1").visible);
		WaitFor(() => Laid().Any(p => !kinds.First(k => k.trackPrefab.name == p.name).isSafePeice));
		GameObject[] track = Laid().OrderBy(p => p.transform.position.z).ToArray();
		Assert.InRange(track[0].transform.position.z, Boat - 20, Boat);
		Assert.True(track.Last().transform.position.z >= Boat + 60);
		for (int i = 1; i < track.Length; i++)
		{
			// Each piece must start with the type the previous one ends with, so the river joins
			// up.
			Assert.Equal(kinds.First(k => k.trackPrefab.name == track[i - 1].name).endType, kinds.First(k => k.trackPrefab.name == track[i].name).startType);
		}
		// Laid pieces plus pooled ones total 40, so pieces left behind the boat return to the
		// pools instead of being destroyed.
		Assert.True(Laid().Length + kinds.Sum(k => k.instancePool.Length) == 40);
	}

	[Fact]
	public void PickupsCountALifeBuoyAndAHazardChangeTheLivesAndTheLettersLightUp()
	{
		// the river from the sixth piece on brings a hazard, then a life buoy, then five letters in the first level
		Random.InitState(9);
		SteerOnto(Sail("Coin"));
		Assert.Equal("1", Gui("SRCoins").guiText);
		SteerOnto(Sail("Rock", "Log"));
		Assert.Equal(2, game.numLives);
		Assert.True(Gui("SRLife1").visible && !Gui("SRLife2").visible);
		SteerOnto(Sail("LifeBuoy"));
		Assert.True(Gui("SRLife2").visible);
		for (int i = 1; i <= 4; i++)
		{
			SteerOnto(Sail("Letter"));
			Assert.True(Gui("SRLetter" + (i - 1)).visible && !Gui("SRLetter" + i).visible);
		}
		SteerOnto(Sail("Letter"));
		Assert.True(Gui("SRLetter4").visible && SelrorelRacerHUD.Instance.isDoingRainbow);
		float start = Boat;
		// Holding far past the left bank for 40 steps must keep the boat going forward about 1.6 ×
		// speed, within one unit, while x stops at half the river width.
		Hold(-game.riverWidth);
		Frames(40);
		Assert.InRange(Boat - start, 1.6f * game.speed - 1, 1.6f * game.speed + 1);
		Assert.Equal(-game.riverWidth / 2, Across);
	}

	[Fact]
	public void TheEndOfTheTrackOpensTheEndOfLevelWhichRecordsTheLevelAndContinues()
	{
		WaitFor(() => Boat > 0);
		WaitFor(() => Location == "SelrorelRacerEndOfLevel");
		// The end of the track gives progress 1, records level 2 in the ranger's game data and
		// stops the boat until SRNextLevel resets it to z 0.
		Assert.Equal(1f, game.getLevelProgress());
		Assert.Equal("2", Gui("SRLevelReached").guiText);
		Assert.Equal(2, Ranger.Instance.GetGameData("SelrorelRacer"));
		float stopped = Boat;
		Frames(10);
		Assert.Equal(stopped, Boat);
		Press("SRNextLevel");
		Assert.Equal("SelrorelRacerHUD", Location);
		Assert.Equal(2, game.level);
		Assert.Equal(0f, Boat);
		WaitFor(() => Boat > 0 && Gui("SRLevel").guiText == "2");
	}

	[Fact]
	public void LosingTheLastLifeOpensGameOverWhichAwardsAndSavesAndOffersRetryAndQuit()
	{
		Ranger.Instance.Username = "sel";
		Facades<WebServiceFacade>.Instance.register(null, null, Ranger.Instance, "pw", "");
		WaitFor(() => Facades<WebServiceFacade>.Instance.IsSignedIn);
		for (int i = 0; i < 3; i++) SteerOnto(Sail("Rock", "Log"));
		Assert.False(game.isPlayingGame);
		Assert.Equal("SelrorelRacerGameOver", Location);
		// Three hazards use up the three lives; the award is the crystals and XP that
		// GlobalDefines gives for level index 0, matching the saved level of 0.
		int crystals = GameDefines.GlobalDefines.getCrystalsForLevel(0), xp = GameDefines.GlobalDefines.getXPForLevel(0);
		Assert.Equal(crystals, Ranger.Instance.crystals);
		Assert.Equal("+" + xp, Gui("SRXP").guiText);
		WaitFor(() => service.Received.Any(r => r.GetValueOrDefault("command") == "saveGame" && r.GetValueOrDefault("gameId") == "SelrorelRacer"));
		WaitFor(() => service.Rangers["1"]["games"].Contains("\"SelrorelRacer\":0"));
		Press("SRPlayAgain");
		Assert.Equal("SelrorelRacerHUD", Location);
		Assert.True(game.isPlayingGame && game.numLives == 3 && game.level == 1);
		for (int i = 0; i < 3; i++) SteerOnto(Sail("Rock", "Log"));
		Press("SRQuitGame");
		WaitFor(() => Location == "Hub");
	}

	[Fact]
	public void PauseShowsTheInstructionsResumesQuitsAndMutes()
	{
		Press("SRMute");
		Assert.True(AudioFacade.Instance.muted && Gui("SRAudioOff").visible && !Gui("SRAudioOn").visible);
		Press("SRMute");
		Assert.False(AudioFacade.Instance.muted);
		WaitFor(() => Boat > 0);
		Press("SRPause");
		Assert.Equal("SelrorelRacerPause", Location);
		Assert.True(Gui("SRContinue").visible && Gui("SRQuit").visible && !Gui("SRPlay").visible);
		float at = Boat;
		Frames(30);
		Assert.Equal(at, Boat);
		Press("SRContinue");
		Assert.Equal("SelrorelRacerHUD", Location);
		Frames(10);
		Assert.True(Boat > at && game.level == 1);
		Press("SRPause");
		Press("SRQuit");
		WaitFor(() => Location == "Hub");
		// Quitting from the pause screen must leave the time scale back at 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheSpawnChancesAreStoredClearedWhenTheRaceStopsAndRestoredForTheNextStart()
	{
		for (int i = 0; i < 3; i++) SteerOnto(Sail("Rock", "Log"));
		SelrorelGameSettings settings = game.settings;
		// The spawn chances read zero once the race has stopped and are set back to these values
		// when play restarts.
		Assert.True(settings.pickupSpawnChance == 0 && settings.lifeSpawnChance == 0 && settings.afterBurnerSpawnChance == 0 && settings.hazardSpawnChance == 0);
		Press("SRPlayAgain");
		Assert.True(settings.pickupSpawnChance == 0.4f && settings.lifeSpawnChance == 0.15f && settings.afterBurnerSpawnChance == 0.35f && settings.hazardSpawnChance == 0.6f);
	}
}
