/*
 * Checks content loading on the intro screen and the sticker book. The book checks cover habitat
 * tabs and arrows, slot popups by state, crystal rescues, unlock codes, dragging stickers into the
 * scene, saving to the test web service and the level-up screen. OpenTheStickerBook waits for the
 * intro content and for the sticker facade to finish loading before it follows the link, so the
 * sticker slots exist when a test presses them. Several tests earn 10 crystals to rescue the first
 * desert sticker, which leaves 5.
 */
using System.IO;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class StickerTests : GameTest
{
	static StickerFacade Stickers
	{
		get { return Facades<StickerFacade>.Instance; }
	}

	void OpenTheStickerBook()
	{
		Frames(2);
		// Waiting on _pLoaded as well as the visible content keeps the book from opening before
		// the stickers are in.
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible && Stickers._pLoaded);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Stickerbook");
		Frames(2);
	}

	[Fact]
	public void ContentLoadsAtStartAndTheIntroShowsItAfterLoading()
	{
		WaitFor(() => Location == "IntroScreen");
		// Whichever of the loading indicator and the content shows, the other is hidden.
		Assert.Equal(Gui("IntroLoading").isActuallyActive, !Gui("IntroContent").visible);
		WaitFor(() => Gui("IntroContent").visible);
		Assert.False(Gui("IntroLoading").visible);
		Assert.Equal("Welcome, rangers!", Gui("NewsTitle").guiText);
		Assert.Equal(12, Stickers.allStickers.Count);
		Assert.Equal(3, QuizFacade.Instance.questions.Count);
		Assert.Equal(2, PartnersFacade.Instance.partners.Count);
		Assert.True(UnlockCodes.Instance._pLoaded);
	}

	[Fact]
	public void AFailedDownloadShowsTheErrorState()
	{
		// Moves the data path to the temp folder so the content load fails; the finally block puts
		// it back for the tests that follow.
		Application.dataPath = Path.GetTempPath();
		try
		{
			Frames(2);
			WaitFor(() => Location == "IntroScreen" && Gui("IntroError").visible);
			Assert.False(Gui("IntroContent").visible || Gui("IntroLoading").visible);
		}
		finally
		{
			Application.dataPath = System.AppContext.BaseDirectory;
		}
	}

	[Fact]
	public void TheBookOpensOnItsFirstHabitatAndTabsAndArrowsSwitchIt()
	{
		OpenTheStickerBook();
		Assert.Equal("The desert", Gui("HabitatTitle").guiText);
		Assert.True(Gui("DESERT").visible && !Gui("WOODS").visible);
		// Slot icons show each sticker's state: a crystal cost for the desert, a code for the
		// waterway and a timer for the second treetops slot.
		Assert.True(Gui("DESERT_stickerButton00").isActuallyActive);
		Assert.True(Gui("DESERT_stickerButton00").GetGUIObject("CrystalsLabel").visible);
		Press("HabitatRight");
		Assert.Equal("The waterway", Gui("HabitatTitle").guiText);
		Assert.True(Gui("WATERWAY_stickerButton00").GetGUIObject("CodeIcon").isActuallyActive);
		Press("Tab_TREETOPS");
		Assert.True(Gui("TREETOPS").visible && !Gui("WATERWAY").visible);
		Assert.True(Gui("TREETOPS_stickerButton01").GetGUIObject("TimedIcon").isActuallyActive);
	}

	[Fact]
	public void PressingASlotShowsWhatItsStateAllows()
	{
		OpenTheStickerBook();
		// With no crystals, the first desert slot asks for crystals and the second asks for a
		// higher level; each popup closes with its middle button.
		Press("DESERT_stickerButton00");
		Assert.Equal("You need more crystals to rescue this animal.", Gui("PopupText").guiText);
		Assert.Equal("OK", Gui("Middle").GetGUIObject("Label").guiText);
		Press("Middle");
		Assert.False(Gui("Panel").visible);
		Press("DESERT_stickerButton01");
		Assert.Equal("Reach a higher level to rescue this animal.", Gui("PopupText").guiText);
		Press("Middle");
		Assert.False(Gui("Panel").visible);
		// Ten crystals are enough for the first desert sticker, and the rescue leaves 5.
		Ranger.Instance.UpdateCrystalsEarned(10, "test");
		Press("DESERT_stickerButton00");
		Assert.True(Gui("AnimalInfo").visible && Gui("AnimalInfoNewRescueTitle").visible);
		Assert.Equal("Thorny Devil", Gui("AnimalInfoName").guiText);
		Assert.Equal(5, Ranger.Instance.crystals);
		Assert.Contains("s01", Stickers.stickersOwned);
		Press("AnimalInfoClose");
		Press("Tab_WATERWAY");
		Press("WATERWAY_stickerButton00");
		Assert.True(Gui("EnterCode").visible);
		// A made-up code typed into a waterway slot must be refused with its own invalid popup.
		Type("StickerCodeInput", "nope");
		Press("StickerCodeOk");
		Assert.True(Gui("StickerCodeInvalid").visible);
		Press("StickerCodeInvalidClose");
		Assert.False(Gui("StickerCodeInvalid").visible);
	}

	[Fact]
	public void OwnedStickersAreDraggedIntoTheSceneAtMostTenAHabitatAndDraggedOut()
	{
		OpenTheStickerBook();
		Ranger.Instance.UpdateCrystalsEarned(10, "test");
		Press("DESERT_stickerButton00");
		Press("AnimalInfoClose");
		Vector2 inScene = Gui("StickerScene").screenBounds.center;
		// The first drag places sticker00. The loop then drags ten more, 80 pixels apart, but a
		// habitat holds at most ten, so the count stops at 10.
		Drag("DESERT_stickerButton00", inScene);
		Assert.Single(Stickers.stickersPlaced);
		Assert.True(Gui("StickerScene").screenBounds.Contains(Gui("sticker00").screenBounds.center));
		for (int i = 0; i < 10; i++) Drag("DESERT_stickerButton00", new Vector2(100 + i * 80, inScene.y + 100));
		Assert.Equal(10, Stickers.getNumStickersInEnviroment(StickerData.Environment.DESERT));
		// Dragging placed sticker10 to the screen corner, outside the scene, removes it, so 10
		// placed become 9.
		Drag("sticker10", new Vector2(5, 5));
		Frames();
		Assert.Equal(9, Stickers.stickersPlaced.Count);
	}

	[Fact]
	public void UnlockCodesUnlockTheirStickerAndABadCodeIsRefused()
	{
		Frames(2);
		WaitFor(() => Gui("IntroContent").visible && Stickers._pLoaded);
		// Codes are entered on the intro screen while signed out; a bad one shows the invalid
		// popup.
		Type("CodeInput", "wrong");
		Press("SubmitCode");
		Assert.True(Gui("CodeInvalid").visible);
		Press("CodeInvalidClose");
		Assert.False(Gui("CodeInvalid").visible);
		Type("CodeInput", "koala");
		Press("SubmitCode");
		Assert.Equal("Well done! A new animal is waiting in your sticker book.", Gui("PopupText").guiText);
		Assert.True(Gui("Middle").visible && !Gui("Left").visible);
		Press("Middle");
		Assert.False(Gui("Panel").visible);
		// Gives the test service a level-one account with no stickers. The code entered while
		// signed out is applied after login, so the book opens on the treetops with the koala.
		service.Rangers["1"] = new System.Collections.Generic.Dictionary<string, string> { ["id"] = "1", ["username"] = "fay", ["password"] = "pw", ["parentEmail"] = "", ["gender"] = "GIRL", ["yowie"] = "NAP", ["avatar"] = "", ["level"] = "1", ["xp"] = "0", ["crystals"] = "0", ["crystalsTotal"] = "0", ["quiz"] = "0", ["quizTotal"] = "0", ["stickersOwned"] = "", ["games"] = "{}", ["active"] = "1" };
		Press("Play");
		Assert.Equal("Login", Location);
		Frames();
		Type("Username", "fay");
		Type("Password", "pw");
		Press("LoginButton");
		WaitFor(() => Location == "Stickerbook");
		WaitFor(() => Gui("HabitatTitle").guiText == "The treetops");
		Assert.Equal("Koala", Gui("AnimalInfoName").guiText);
		Assert.Contains("s05", Stickers.stickersOwned);
		Press("AnimalInfoClose");
		Press("Tab_WATERWAY");
		Press("WATERWAY_stickerButton00");
		// A code typed into a locked slot unlocks that slot's sticker.
		Type("StickerCodeInput", "platypus");
		Press("StickerCodeOk");
		Assert.Equal("Platypus", Gui("AnimalInfoName").guiText);
		Assert.Contains("s03", Stickers.stickersOwned);
	}

	[Fact]
	public void StickersOwnedAndPlacedAreSavedWithTheServiceAndComeBackAfterSignIn()
	{
		OpenTheStickerBook();
		Ranger.Instance.Username = "eve";
		// Registers while in the book, so the account gets id 1 in the test service.
		Facades<WebServiceFacade>.Instance.register(null, null, Ranger.Instance, "pw", "mum@example.com");
		WaitFor(() => Facades<WebServiceFacade>.Instance.IsSignedIn);
		Ranger.Instance.UpdateCrystalsEarned(10, "test");
		Press("DESERT_stickerButton00");
		Press("AnimalInfoClose");
		Drag("DESERT_stickerButton00", Gui("StickerScene").screenBounds.center);
		Frames(2);
		// Waits until the stored stickers field equals the facade's save data, which also holds
		// the placed sticker's position.
		WaitFor(() => service.Rangers["1"]["stickersOwned"] == ((IPersistent)Stickers).saveData);
		Assert.Contains("\"stickerPositions\":[{\"stickerID\":\"s01\"", service.Rangers["1"]["stickersOwned"]);
		Ranger.Instance.SignOut();
		// Clears the placed stickers locally, so the one seen after signing in again must come
		// from the service.
		Stickers.resetStickerBook();
		Assert.Empty(Stickers.stickersPlaced);
		Facades<WebServiceFacade>.Instance.signin(null, null, "eve", "pw");
		WaitFor(() => Stickers.stickersPlaced.Count == 1);
		Assert.Contains("s01", Stickers.stickersOwned);
	}

	[Fact]
	public void LoggingOutFromTheBookLeavesTheNextWelcomePageAnswering()
	{
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible && Stickers._pLoaded);
		// Signing in again after logging out from the book must leave the welcome page's play
		// button leading to the hut.
		SignIn("ann");
		Press("WelcomePlay");
		Press("HutStickers");
		Assert.Equal("Stickerbook", Location);
		LogOut();
		SignIn("ann");
		Press("WelcomePlay");
		Assert.Equal("Hut", Location);
	}

	[Fact]
	public void TheLevelUpScreenShowsTheNewLevelAndItsRewardAndPlayGoesOn()
	{
		OpenTheStickerBook();
		// 100 XP is enough for level 2 here, and showing the level-up screen clears hasLeveledUp.
		Ranger.Instance.UpdateXP(100, "test");
		Assert.True(Ranger.Instance.hasLeveledUp);
		Facades<FlowFacade>.Instance.FollowGlobalLink("LevelUp");
		Assert.Equal("Level 2 ranger", Gui("LevelUpLevel").guiText);
		Assert.Equal("Bilby", Gui("RewardName").guiText);
		Assert.True(Gui("Badge2").visible && !Gui("Badge1").visible);
		Assert.False(Ranger.Instance.hasLeveledUp);
		Press("LevelUpPlay");
		Assert.Equal("Stickerbook", Location);
		Press("BookHut");
		Assert.Equal("Hut", Location);
	}
}
