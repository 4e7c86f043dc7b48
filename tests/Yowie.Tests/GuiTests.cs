/*
 * Tests of the GUI layer, each starting on the Parents page. There a yowie message is open and the
 * Back button is not interactive until the message is closed. The tests cover which screens a
 * location shows, button sound and mute, modal overlays, activation on release, scrolling, message
 * priority, the loading screen's hand-off, the dev menu and texture pack maps.
 */
using Highwire.FlowSystem;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class GuiTests : GameTest
{
	public GuiTests()
	{
		ReachTheParentsPage();
	}

	static void CloseYowieMessage()
	{
		Press("MessageButton");
		Frames();
	}

	static bool Shown(string screen)
	{
		// Finds the named sibling of the Title's screen and reports whether it is active. A name
		// that is not found makes Find return null and this line throw.
		return Gui("Title").screen.transform.parent.Find(screen).gameObject.activeSelf;
	}

	[Fact]
	public void ALocationOpensItsScreenAndLayers()
	{
		Assert.Equal("Parents", Location);
		Assert.True(Shown("StaticScreen") && Shown("PopupLayer"));
		Assert.False(Shown("LoadingScreen") || Shown("ChooseSkinScreen"));
		Assert.Equal("Parents", Gui("Title").guiText);
		string current = "Parents";
		// A location whose screen does not exist logs a flow error and leaves the static screen
		// shown.
		Facades<GUILayoutFacade>.Instance.ChangeLocation("Parents", ref current, "Odd", null, JsonMapper.ToObject("{\"screen\":\"NoSuchScreen\"}"));
		Assert.Contains("FLOW ERROR Current screen was null via link Odd", log.ToString());
		Assert.True(Shown("StaticScreen"));
	}

	[Fact]
	public void AButtonPlaysItsSoundOverTheMenuMusicAndMuteSilencesBothUntilUnmuted()
	{
		AudioSource button = AudioFacade.Instance.transform.Find("gui_button").GetComponent<AudioSource>();
		AudioSource music = AudioFacade.Instance.GetComponent<AudioSource>();
		Assert.True(button.isPlaying && music.isPlaying && music.loop && !button.mute && !music.mute);
		Assert.Equal("music_main_menu", music.clip.name);
		CloseYowieMessage();
		Press("NavAudio");
		Assert.True(button.mute && music.mute);
		Press("NavAudio");
		Assert.False(button.mute || music.mute);
	}

	[Fact]
	public void AModalScreenLeavesTheOneBelowNonInteractive()
	{
		CloseYowieMessage();
		GUIEd_Screen intro = Gui("Play").screen;
		// Making the intro screen a modal overlay means that, after going back, the Back button
		// left on the screen below must not be interactive.
		intro.overlay = intro.modal = true;
		Press("Back");
		Assert.Equal("IntroScreen", Location);
		Assert.True(Shown("StaticScreen"));
		Assert.False(Gui("Back").isReallyInteractive);
	}

	[Fact]
	public void ButtonsSendTheirMessagesWhenReleasedOnThem()
	{
		CloseYowieMessage();
		// Pressing Back but releasing over Title must not follow the link.
		Press("Back", releaseOn: "Title");
		Assert.Equal("Parents", Location);
		Press("Back");
		Assert.Equal("IntroScreen", Location);
	}

	[Fact]
	public void AStaticPageScrollsWithUpAndDown()
	{
		CloseYowieMessage();
		Assert.StartsWith("Yowie World is a game", Gui("Body").guiText);
		float top = Gui("Body").screenBounds.y;
		Press("Down");
		Frames(10);
		// Down moves the body up the screen. Two presses of Up then move it past its starting top.
		Assert.True(Gui("Body").screenBounds.y < top);
		Press("Up");
		Press("Up");
		Frames(20);
		Assert.True(Gui("Body").screenBounds.y > top);
	}

	[Fact]
	public void AYowieMessageShowsForTheHighestPriorityClientAndClosesByItsButton()
	{
		Assert.Equal("Hello! This page is for your parents.", Gui("MessageText").guiText);
		Assert.False(Gui("Back").isReallyInteractive);
		int client = GUIYowie.Instance.CreateClient();
		// A client at priority -1 waits behind the page's own message. It shows after the first
		// close, and after the second close and 60 frames the message is hidden.
		GUIYowie.Instance.SetClientPriority(client, -1);
		GUIYowie.Instance.ShowMessage(client, "Low priority", true);
		Frames();
		Assert.Equal("Hello! This page is for your parents.", Gui("MessageText").guiText);
		Press("MessageButton");
		Frames();
		Assert.Equal("Low priority", Gui("MessageText").guiText);
		Press("MessageButton");
		Frames(60);
		Assert.False(Gui("Message").visible);
		Press("Back");
		Assert.Equal("IntroScreen", Location);
	}

	[Fact]
	public void TheLoadingScreenLoadsTheLevelThenFollowsTheNextLink()
	{
		LoadingScreen.NavigateToHub();
		Assert.Equal("LoadingScreen", Location);
		WaitFor(() => Location == "Hub");
		Assert.Equal("Combined_Hub_Scenes", Application.loadedLevelName);
	}

	[Fact]
	public void TheDevMenuBuildsItsButtonsAndAButtonRunsItsShortcut()
	{
		CloseYowieMessage();
		Facades<FlowFacade>.Instance.FollowGlobalLink("Dev");
		Assert.Equal("DevMenu", Location);
		Assert.Equal("Ranger Profile", Gui("DevFrame3").GetGUIObject("Ranger Profile").GetGUIObject("Text").guiText);
		WaitFor(() => Gui("Sticker Book").isReallyInteractive);
		Press("Snappy Snacks");
		WaitFor(() => Location == "SnappySnacksHUD");
		Assert.NotNull(SnappySnacksController.Instance);
	}

	[Fact]
	public void ATexturePackMapGivesTheRectOfANamedImage()
	{
		var texture = new Texture2D(200, 100);
		// Each map line gives a name and a rect as x, y, width and height. The extra trailing
		// value on moon is what marks it as multichannel.
		TexturePackManager.Create(texture, "star = 0 0 50 50\nmoon = 50 0 100 50 2", "Icons");
		TexturePack pack = TexturePackManager.GetPack("Icons");
		Assert.Equal(new Rect(50, 0, 100, 50), pack.GetRect("moon").rect);
		Assert.True(pack.GetRect("moon").isMultichannel);
		Assert.False(pack.HasRect("sun"));
		// A null lookup name returns false and logs why. A known name returns true and gives the
		// object image data.
		Assert.False(TexturePackManager.SetTexturePackOnObject(Gui("Title"), pack, null));
		Assert.Contains("texture image lookup name is not set", log.ToString());
		Assert.True(TexturePackManager.SetTexturePackOnObject(Gui("Title"), pack, "star"));
		Assert.True(Gui("Title").HasImageData());
	}
}
