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
		Press("Game_FruitFlinger");
		WaitFor(() => Location == "FruitFlingerInstructions" && Gui("FFPlay").isReallyInteractive);
		Press("FFPlay");
		Assert.Equal("FruitFlingerHUD", Location);
		game = FruitFlingerGameManager.Instance;
		Assert.True(game.isPlayingGame);
		Frames(2);
	}

	static void Pointer(Vector2 at, bool down)
	{
		Input.mousePosition = new Vector3(at.x, at.y, 0);
		Input.SetMouseButton(0, down);
		Frames();
	}

	GameObject Fire(int dragDown = 100)
	{
		Frames(40);
		Vector2 from = new Vector2(Screen.width / 2, Screen.height / 2);
		Pointer(from, true);
		for (int i = 1; i <= 5; i++) Pointer(from - new Vector2(0, dragDown * i / 5f), true);
		Frames(60);
		Pointer(from - new Vector2(0, dragDown), false);
		Assert.Single(game.activeTrashProjectiles);
		return game.activeTrashProjectiles[0];
	}

	static FruitFlingerBasket[] Baskets
	{
		get { return Object.FindObjectsOfType<FruitFlingerBasket>(); }
	}

	static void Land(GameObject fruit, FruitFlingerBasket basket)
	{
		fruit.GetComponent<Rigidbody>().velocity = Vector3.zero;
		fruit.transform.position = basket.goalPoint.position - new Vector3(0, 0.2f, 0);
		Frames();
	}

	[Fact]
	public void DraggingBackAimsAndReleasingFiresAFruitThatFliesUnderGravity()
	{
		Transform tilt = FruitFlingerCatapultManager.Instance.catapultVerticalPivot.transform;
		GameObject fruit = Fire(200);
		Assert.InRange(tilt.localEulerAngles.x, 270f, 330f);
		Rigidbody body = fruit.GetComponent<Rigidbody>();
		Vector3 start = fruit.transform.position;
		float rising = body.velocity.y;
		Assert.True(rising > 0 && body.velocity.z > 0);
		Frames(30);
		Assert.True(fruit.transform.position.z > start.z + 5 && body.velocity.y < rising - 4);
		WaitFor(() => game.activeTrashProjectiles.Count == 0);
	}

	[Fact]
	public void TheRightBasketScoresTheWrongOneCostsTimeAndAHitTargetAddsTime()
	{
		GameObject fruit = Fire();
		while (fruit.name.Contains("Fruit4"))
		{
			fruit.GetComponent<FruitFlingerProjectile>().dispose();
			fruit = Fire();
		}
		Land(fruit, Baskets.First(b => fruit.name.Contains(b.validTrashName)));
		Assert.Equal(1, game.targetsKnockedDown);
		Assert.InRange(game.bonusCharge, 1.9f, 2f);
		Assert.Empty(game.activeTrashProjectiles);

		fruit = Fire();
		float time = game.getTimeRemaining();
		Land(fruit, Baskets.First(b => !fruit.name.Contains(b.validTrashName)));
		Assert.InRange(game.getTimeRemaining(), time - 15.1f, time - 14.9f);
		Assert.Equal(1, game.targetsKnockedDown);

		fruit = Fire();
		FruitFlingerTarget target = Object.FindObjectsOfType<FruitFlingerTarget>().Single();
		time = game.getTimeRemaining();
		float charge = game.bonusCharge;
		target.OnCollisionEnter(new Collision { transform = fruit.transform });
		Assert.InRange(game.getTimeRemaining(), time + 9.9f, time + 10.1f);
		Assert.False(target.gameObject.activeSelf);
		Assert.InRange(game.bonusCharge - charge, 1.9f, 2f);
	}

	[Fact]
	public void TheHudShowsTheClockLevelAndBonusAndTheLevelCompletes()
	{
		Frames(60);
		Assert.Equal("88", Gui("FFTime").guiText);
		Assert.Equal("1", Gui("FFLevel").guiText);
		game.trashWentInBasket();
		Frames(30);
		Assert.True(Gui("FFBonus0").visible && !Gui("FFBonus1").visible);
		game.trashWentInBasket();
		game.trashWentInBasket();
		Frames();
		Assert.True(Gui("FFBonus4").visible);
		game.trashWentInBasket();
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
		Facades<WebServiceFacade>.Instance.register(null, null, Ranger.Instance, "pw", "");
		WaitFor(() => Facades<WebServiceFacade>.Instance.IsSignedIn);
		for (int i = 0; i < 6; i++) game.wrongTrashWentInBasket();
		Frames();
		Assert.False(game.isPlayingGame);
		WaitFor(() => Location == "FruitFlingerGameOver");
		int crystals = GameDefines.GlobalDefines.getCrystalsForLevel(1), xp = GameDefines.GlobalDefines.getXPForLevel(1);
		Assert.Equal(crystals, Ranger.Instance.crystals);
		Assert.Equal(xp, Ranger.Instance.xp);
		Assert.Equal("+" + xp, Gui("FFXP").guiText);
		WaitFor(() => service.Received.Any(r => r.GetValueOrDefault("command") == "saveGame"));
		WaitFor(() => service.Rangers["1"]["games"].Contains("\"FruitFlinger\":1"));
		Frames(5);
		Assert.True(Gui("FFXPBar").width > 0);
		Press("FFPlayAgain");
		Assert.Equal("FruitFlingerHUD", Location);
		Assert.True(game.isPlayingGame && game.level == 1 && game.getTimeRemaining() > 89);
	}
}
