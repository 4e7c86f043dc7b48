using System.Collections.Generic;
using System.Linq;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class FruitFlingerTests : GameTest
{
	FruitFlingerGameManager game;

	public FruitFlingerTests()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Hub");
		Facades<FlowFacade>.Instance.FollowLink("GamesMenu");
		// Random is seeded before the game starts, so the order of fruit is the same each run.
		// Land and the expected counts rely on that order.
		Random.InitState(1);
		Press("Game_FruitFlinger");
		WaitFor(() => Location == "FruitFlingerInstructions" && Gui("FFPlay").isReallyInteractive);
		Press("FFPlay");
		Assert.Equal("FruitFlingerHUD", Location);
		game = FruitFlingerGameManager.Instance;
		Assert.True(game.isPlayingGame);
		Frames(2);
	}

	// Where the catapult aims, in screen points that the drags add up to: each basket spot, the time target's
	// spot, and away (flat ahead, short of the baskets)
	Vector2 aim = new Vector2(Screen.width / 2, Screen.height / 2);
	static readonly Vector2 left = new Vector2(240, 232), middle = new Vector2(512, 270), right = new Vector2(784, 232), timeTarget = new Vector2(1016, 240), away = new Vector2(512, 0);

	// Presses on the catapult once it is ready, drags until it aims where the loaded fruit is to go, holds while it
	// turns and the fruit before lands (unless alone is false), and lets go
	GameObject Fire(System.Func<GameObject, Vector2> aimFor, bool alone = true)
	{
		Frames(26);
		Vector2 from = new Vector2(Screen.width / 2, Screen.height / 2);
		Pointer(from, true);
		Vector2 to = aimFor(FruitFlingerCatapultManager.Instance.loadedFruit.gameObject);
		// Drags are relative: moving by to - aim from the centre turns the catapult from where it
		// was left to the new aim. This is why aim is updated after each shot.
		for (int i = 1; i <= 5; i++) Pointer(from + (to - aim) * (i / 5f), true);
		Frames(30);
		// With alone false the earlier fruit is still flying, so the release does not wait and two
		// projectiles are expected.
		WaitFor(() => !alone || game.activeTrashProjectiles.Count == 0);
		Pointer(from + to - aim, false);
		aim = to;
		Assert.Equal(alone ? 1 : 2, game.activeTrashProjectiles.Count);
		return game.activeTrashProjectiles.Last();
	}

	// Aims at a basket that takes the fruit, or (wanted false) one that does not; a fruit that no basket takes goes away
	static Vector2 Into(GameObject fruit, bool wanted)
	{
		FruitFlingerBasket basket = Object.FindObjectsOfType<FruitFlingerBasket>().FirstOrDefault(b => fruit.name.Contains(b.validTrashName) == wanted);
		if (basket == null)
		{
			return away;
		}
		float x = basket.transform.position.x;
		// Baskets are told apart by world x: below -1 is left, above 1 is right, and anything else
		// is middle.
		return x < -1 ? left : x > 1 ? right : middle;
	}

	// Fires fruit one after another into baskets that take them (or, wanted false, into ones that do not) until
	// count have gone in
	void Land(int count, bool wanted = true)
	{
		for (int landed = 0; landed < count; )
		{
			// A Fruit4 fired at a basket that takes its fruit is not counted, and the loop fires
			// again.
			if (!Fire(f => Into(f, wanted)).name.Contains("Fruit4") || !wanted) landed++;
		}
		WaitFor(() => game.activeTrashProjectiles.Count == 0);
	}

	// The time left plus the time played: only what the game adds or takes away changes it
	float Clock
	{
		get { return game.getTimeRemaining() + Time.time; }
	}

	[Fact]
	public void DraggingBackAimsAndReleasingFiresAFruitThatFliesUnderGravity()
	{
		Transform tilt = FruitFlingerCatapultManager.Instance.catapultVerticalPivot.transform;
		GameObject fruit = Fire(f => new Vector2(Screen.width / 2, Screen.height / 2 + 200));
		// Aiming 200 points below the centre tilts the pivot to between 270° and 330° about x.
		Assert.InRange(tilt.localEulerAngles.x, 270f, 330f);
		Rigidbody body = fruit.GetComponent<Rigidbody>();
		Vector3 start = fruit.transform.position;
		float rising = body.velocity.y;
		Assert.True(rising > 0 && body.velocity.z > 0);
		Frames(30);
		// After 30 frames the fruit is more than 5 units further forward and has lost over 4 of
		// its upward speed.
		Assert.True(fruit.transform.position.z > start.z + 5 && body.velocity.y < rising - 4);

		WaitFor(() => game.activeTrashProjectiles.Count == 0);

		// A basket takes a fruit while one fired before it is still in flight high above
		GameObject high = Fire(f => new Vector2(Screen.width / 2, Screen.height / 2 + 300));
		Fire(f => Into(f, true), false);
		WaitFor(() => game.activeTrashProjectiles.Count < 2);
		// The high fruit still exists when the second lands, and only the second's basket counts
		// as a knock.
		Assert.True(high != null && game.targetsKnockedDown == 1);
		WaitFor(() => game.activeTrashProjectiles.Count == 0);
	}

	[Fact]
	public void TheRightBasketScoresTheWrongOneCostsTimeAndAHitTargetAddsTime()
	{
		Land(1);
		Assert.Equal(1, game.targetsKnockedDown);
		Assert.InRange(game.bonusCharge, 1.9f, 2f);

		float clock = Clock;
		Land(1, false);
		// A wrong basket takes 15 s off the clock and the time target adds 10 s, each with 0.1 s
		// of slack.
		Assert.InRange(Clock - clock, -15.1f, -14.9f);
		Assert.Equal(1, game.targetsKnockedDown);

		FruitFlingerTarget target = Object.FindObjectsOfType<FruitFlingerTarget>().Single();
		clock = Clock;
		Fire(f => timeTarget);
		WaitFor(() => !target.gameObject.activeSelf);
		Assert.InRange(Clock - clock, 9.9f, 10.1f);
	}

	[Fact]
	public void TheHudShowsTheClockLevelAndBonusAndTheLevelCompletes()
	{
		// Fruit that the baskets take, one after another, so that the bonus fills before it drains
		Random.InitState(2);
		Frames(60);
		Assert.Equal("88", Gui("FFTime").guiText);
		Assert.Equal("1", Gui("FFLevel").guiText);
		Land(1);
		Frames(5);
		Assert.True(Gui("FFBonus0").visible && !Gui("FFBonus1").visible);
		Land(2);
		Frames();
		Assert.True(Gui("FFBonus4").visible);
		Land(1);
		// The fourth right basket completes level 1. Level 2 then needs 5 targets.
		Assert.False(game.isPlayingGame);
		WaitFor(() => Location == "FruitFlingerEndOfLevel");
		Assert.Equal("2", Gui("FFLevelReached").guiText);
		Press("FFNextLevel");
		Assert.Equal("FruitFlingerHUD", Location);
		Assert.Equal(2, game.level);
		Assert.Equal(5, game.targetsNeeded());
	}

	[Fact]
	public void PauseShowsTheInstructionsResumesQuitsAndMutes()
	{
		Press("FFMute");
		Assert.True(AudioFacade.Instance.muted && Gui("FFAudioOff").visible && !Gui("FFAudioOn").visible);
		Press("FFMute");
		Assert.False(AudioFacade.Instance.muted);
		Press("FFPause");
		Assert.Equal("FruitFlingerPause", Location);
		Assert.True(Gui("FFContinue").visible && Gui("FFQuit").visible && !Gui("FFPlay").visible);
		float time = game.getTimeRemaining();
		Frames(30);
		// While paused, 30 frames leave the time remaining unchanged.
		Assert.Equal(time, game.getTimeRemaining());
		Press("FFContinue");
		Assert.Equal("FruitFlingerHUD", Location);
		Assert.True(game.isPlayingGame);
		Press("FFPause");
		Press("FFQuit");
		WaitFor(() => Location == "Hub");
	}

	[Fact]
	public void GameOverAwardsAndSavesXpAndCrystalsFillsTheBarAndRetryStartsAgain()
	{
		Ranger.Instance.Username = "fay";
		// The first registration is stored by the service as ranger "1", whose record the save
		// checks below read.
		Facades<WebServiceFacade>.Instance.register(null, null, Ranger.Instance, "pw", "");
		WaitFor(() => Facades<WebServiceFacade>.Instance.IsSignedIn);
		// Six wrong baskets cost 6 × 15 = 90 s, which runs out a clock that starts just above 89
		// s.
		Land(6, false);
		Frames();
		Assert.False(game.isPlayingGame);
		WaitFor(() => Location == "FruitFlingerGameOver");
		int crystals = GameDefines.GlobalDefines.getCrystalsForLevel(1), xp = GameDefines.GlobalDefines.getXPForLevel(1);
		Assert.Equal(crystals, Ranger.Instance.crystals);
		Assert.Equal(xp, Ranger.Instance.xp);
		Assert.Equal("+" + xp, Gui("FFXP").guiText);
		WaitFor(() => service.Received.Any(r => r.GetValueOrDefault("command") == "saveGame"));
		WaitFor(() => service.Rangers["1"]["games"].Contains("\"FruitFlinger\":1"));
		WaitFor(() => service.Received.Any(r => r.GetValueOrDefault("command") == "saveXP"));
		// Both values are read under a lock on Rangers so they come from one consistent state.
		lock (service.Rangers)
		{
			Assert.Equal("" + xp, service.Rangers["1"]["xp"]);
			Assert.Equal("" + crystals, service.Rangers["1"]["crystals"]);
		}
		Frames(5);
		Assert.True(Gui("FFXPBar").width > 0);
		Press("FFPlayAgain");
		Assert.Equal("FruitFlingerHUD", Location);
		Assert.True(game.isPlayingGame && game.level == 1 && game.getTimeRemaining() > 89);
	}
}
