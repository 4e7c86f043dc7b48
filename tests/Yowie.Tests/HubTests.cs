/*
 * Drives the hub scene with simulated pointer and key input, then checks where the flow lands and
 * what the scene holds. The constructor waits for the intro screen, follows the global Hub link
 * and keeps the avatar object in player. OnScreen and ClickAt turn world points into pointer
 * presses. WalkToTheHut chains such clicks toward the hut hit point at (-8, 20, 12), and every
 * walking check measures its distances from player.
 */
using System.Linq;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class HubTests : GameTest
{
	/// <summary>
	/// Read by the walking checks and by WaitFor closures; the sign-in test fetches it again after
	/// each return to the Hub so distances use the avatar object of that moment.
	/// </summary>
	GameObject player;

	public HubTests()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Hub");
		Frames(2);
		player = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
	}

	/// <summary>
	/// Returns a screen point with y counted from the top: WorldToScreenPoint counts y from the
	/// bottom, so on a 600-pixel-high screen a point at y 100 comes back as 500.
	/// </summary>
	static Vector2 OnScreen(Vector3 world)
	{
		Vector3 p = HubCameraManager.Instance.freeRoamCamera.WorldToScreenPoint(world);
		return new Vector2(p.x, Screen.height - p.y);
	}

	void ClickAt(Vector3 world)
	{
		// Flips y back to bottom-up for Input.mousePosition (600 - 500 = 100 in the example
		// above), so the pointer lands on the camera's own screen point; the button is held for
		// one Frames step and released for another.
		Input.mousePosition = new Vector3(OnScreen(world).x, Screen.height - OnScreen(world).y, 0);
		Input.SetMouseButton(0, true);
		Frames();
		Input.SetMouseButton(0, false);
		Frames();
	}

	[Fact]
	public void ClickingTheGroundOrPressingArrowsWalksThePlayer()
	{
		Assert.Equal("Hub", Location);
		// Three units along x and four along z make a five-unit walk, which must end within half a
		// unit of the target after 120 steps.
		Vector3 target = player.transform.position + new Vector3(3, 0, 4);
		ClickAt(target);
		Frames(120);
		Assert.True(Vector3.Distance(player.transform.position, target) < 0.5f);
		Vector3 before = player.transform.position;
		Input.SetKey(KeyCode.UpArrow, true);
		Frames(30);
		Input.SetKey(KeyCode.UpArrow, false);
		Assert.True(Vector3.Distance(player.transform.position, before) > 1f);
	}

	[Fact]
	public void AnAreaRollsOverUnderThePointerAndClickedTwiceOpensItsYowie()
	{
		Transform area = GameObject.FindObjectsOfType<InteractiveYowieArea>()[0].transform;
		Vector2 at = OnScreen(area.position);
		Input.mousePosition = new Vector3(at.x, Screen.height - at.y, 0);
		Frames(2);
		Assert.True(area.Find("YowieAreaGlow").gameObject.activeSelf);
		ClickAt(area.position);
		// The first click only walks the avatar toward the area; the second, made within five
		// units of it, opens the area's yowie page.
		WaitFor(() => Vector3.Distance(player.transform.position, area.position) < 5f);
		ClickAt(area.position);
		Assert.Equal("ChooseYowie", Location);
		Assert.Equal("Nap looks after the treetops.", Gui("YowieText").guiText);
		Press("YowieSkipCenter");
		Assert.Equal("Hub", Location);
	}

	[Fact]
	public void WalkingIntoAHitAreaOpensTheHutOrTheGamesMenu()
	{
		// Clicking this ground point walks the avatar into the hut's hit area, and reaching it
		// alone switches the flow to Hut.
		ClickAt(new Vector3(-8, 20, 12));
		WaitFor(() => Location == "Hut");
		Press("HutGames");
		Assert.Equal("GamesMenu", Location);
	}

	[Fact]
	public void TheDaysCrystalsAreCollectedByWalkingToThemStayCollectedAndAHiddenAreaRevealsOne()
	{
		Crystal[] crystals = GameObject.FindObjectsOfType<Crystal>();
		Assert.NotEmpty(crystals);
		Transform hidden = GameObject.FindObjectsOfType<InteractiveHiddenCrystalArea>()[0].transform;
		ClickAt(hidden.position);
		WaitFor(() => Vector3.Distance(player.transform.position, hidden.position) < 5f);
		// The second click on the hidden area, made once the avatar is near it, must add exactly
		// one crystal to the scene.
		ClickAt(hidden.position);
		Assert.Equal(crystals.Length + 1, GameObject.FindObjectsOfType<Crystal>().Length);

		int before = Ranger.Instance.crystals;
		ClickAt(crystals[0].transform.position);
		WaitFor(() => Ranger.Instance.crystals == before + 1);
		Frames(100);
		int standing = GameObject.FindObjectsOfType<Crystal>().Length;
		Assert.Equal(crystals.Length, standing);

		string saved = ((IPersistent)YOWAPP_AvatarFacade.Instance).saveData;
		// Loads a crystal state string stamped with the current ticks, then restores the avatar
		// data saved just before; the standing crystal count must be unchanged afterwards, so
		// collected crystals stay gone.
		HubCrystalManager.Load("0,1,2,3,4S" + System.DateTime.Now.Ticks);
		Frames();
		YOWAPP_AvatarFacade.Instance.FromString(saved);
		Frames(100);
		Assert.Equal(standing, GameObject.FindObjectsOfType<Crystal>().Length);
	}

	/// <summary>
	/// Clicks each waypoint in turn and waits until the avatar is within half a unit of it, then
	/// clicks the hut hit point and waits for the Hut; with no waypoints it walks straight there.
	/// </summary>
	void WalkToTheHut(params Vector3[] steps)
	{
		foreach (Vector3 step in steps)
		{
			ClickAt(step);
			WaitFor(() => Vector3.Distance(player.transform.position, step) < 0.5f);
		}
		ClickAt(new Vector3(-8, 20, 12));
		WaitFor(() => Location == "Hut");
	}

	[Fact]
	public void ARangersLookAndCollectedCrystalsComeBackAtSignInAndANewMemberAfterALogOutStartsAfresh()
	{
		WalkToTheHut(new Vector3(-8, 20, 4));
		SignIn("ann");
		Press("WelcomePlay");
		Press("HutAvatar");
		Frames();
		Press("TopNext");
		Press("AvatarHut");
		WaitFor(() => Location == "Hub");
		Frames(2);
		player = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
		Assert.Equal(4, GameObject.FindObjectsOfType<Crystal>().Length);
		WalkToTheHut();
		Assert.Equal(1, Ranger.Instance.crystals);
		LogOut();
		SignIn("ann");
		Press("WelcomePlay");
		Press("HutExit");
		Frames(2);
		// Signing the same ranger in again brings back both the reduced crystal count and the top
		// chosen with TopNext, index 1.
		Assert.Equal(3, GameObject.FindObjectsOfType<Crystal>().Length);
		Assert.Equal(1, YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo().getIntProperty(YOWAPP_AvatarInfo.TOP_INDEX_KEY));
		player = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
		WalkToTheHut();
		LogOut();
		Press("NewMemberButton");
		Press("Yowie_NAP");
		Press("YowieSave");
		Press("Girl");
		Assert.Equal(0, ChangingRoomManager.Instance.playerAvatarCopy.getIntProperty(YOWAPP_AvatarInfo.TOP_INDEX_KEY));
		Assert.Equal(4, GameObject.FindObjectsOfType<Crystal>().Length);
	}

	[Fact]
	public void TheHutHighlightsTheAreaUnderThePointerAndItsButtonsFollowTheirLinks()
	{
		Facades<FlowFacade>.Instance.FollowGlobalLink("Hub");
		Facades<FlowFacade>.Instance.FollowLink("Hut");
		Renderer glow = InteriorOverEffectsManager.Instance.quizOverObject.GetComponent<Renderer>();
		Frames();
		// The quiz highlight starts disabled and turns on only once the pointer sits at the centre
		// of the HutQuiz button's bounds, with y flipped to bottom-up.
		Assert.False(glow.enabled);
		Vector2 quiz = Gui("HutQuiz").screenBounds.center;
		Input.mousePosition = new Vector3(quiz.x, Screen.height - quiz.y, 0);
		Frames(2);
		Assert.True(glow.enabled);
		Assert.Contains(true, player.GetComponentInChildren<Animator>().bools.Values);
		Press("HutStickers");
		Assert.Equal("Stickerbook", Location);
	}

	[Fact]
	public void TheGamesMenuListsTheGamesAndTheHudPausePopupOffersTwoChoices()
	{
		Press("Pause");
		Assert.True(Gui("HubPopup").visible);
		Assert.Equal("Continue", Gui("HubContinueText").guiText);
		Press("HubContinue");
		Assert.False(Gui("HubPopup").visible);
		Facades<FlowFacade>.Instance.FollowLink("GamesMenu");
		Assert.True(Gui("Game_SnappySnacks").visible && Gui("Game_SelrorelRacer").visible && Gui("Game_FruitFlinger").visible);
		Assert.DoesNotContain(Gui("GamesClose").screen.GetComponentsInChildren<GUIEd_Object>(), o => o.guiText == "Coming soon" && o.isActuallyActive);
		Press("GamesClose");
		Assert.Equal("Hub", Location);
		Facades<FlowFacade>.Instance.FollowLink("GamesMenu");
		Press("Game_FruitFlinger");
		Assert.Equal("LoadingScreen", Location);

		// In offline mode the intro's offline button opens a separate games menu with no close
		// button and no hub link in the menu bar.
		ExternalMessageHandler.Instance.SetOfflineMode();
		Facades<FlowFacade>.Instance.FollowGlobalLink("IntroScreen");
		Press("PlayOffline");
		Assert.Equal("GamesMenuOffline", Location);
		Assert.False(Gui("GamesClose").visible);
		Assert.True(Gui("Game_SnappySnacks").visible);
		Assert.Null(MenuBar.Instance.navHub);
	}
}
