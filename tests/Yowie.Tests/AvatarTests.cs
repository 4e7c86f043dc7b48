/*
 * Drives the avatar screens end to end through GameTest's simulated presses and drags. Each test
 * starts from a freshly built scene at the intro screen. Most tests reach the changing room
 * through one shared helper, then check either the working copy held by the changing-room manager
 * or the saved avatar read back through the facade. Persistence is proved by destroying every
 * object and rebuilding the scene. The last two tests check the welcome page for a signed-in
 * ranger and the hub camera's moves between places.
 */
using System.Linq;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class AvatarTests : GameTest
{
	/// <summary>
	/// Runs after GameTest's constructor has rebuilt the scene. Every test therefore begins on the
	/// intro screen with its content visible, and the two frames let start-up begin before the
	/// wait.
	/// </summary>
	public AvatarTests()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
	}

	/// <summary>
	/// The changing room edits this copy, not the saved avatar. The gender test checks that
	/// AvatarNext carries the copy's values over to the saved info.
	/// </summary>
	static YOWAPP_AvatarInfo Copy
	{
		get { return ChangingRoomManager.Instance.playerAvatarCopy; }
	}

	/// <summary>
	/// The shared route into the changing room is hub, new member, Rumble, save, then Boy. It
	/// asserts at each stage, so a failure shows which step broke, and the final frame lets the
	/// builder set up.
	/// </summary>
	void ChooseAYowieAndEnterTheChangingRoom()
	{
		Press("NavHub");
		Press("NewMemberButton");
		Press("Yowie_RUMBLE");
		Assert.Equal("Rumble looks after the waterways.", Gui("YowieText").guiText);
		Assert.True(Gui("YowiePopup").visible && Gui("YowieSave").visible);
		Press("YowieSave");
		Assert.Equal(GameDefines.YOWIE.RUMBLE, Ranger.Instance.Yowie);
		Press("Boy");
		Assert.Equal("AvatarBuilder", Location);
		Frames();
	}

	[Fact]
	public void ANewRangerGetsTheDefaultAvatarWhichSavesAndLoadsBack()
	{
		AvatarInfo avatar = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo();
		Assert.Equal(0, avatar.getIntProperty(YOWAPP_AvatarInfo.TOP_INDEX_KEY));
		ChooseAYowieAndEnterTheChangingRoom();
		Press("TopNext");
		Press("LegsNext");
		Press("AvatarNext");
		// The ranger keeps the avatar as JSON text, so the single TopNext press shows up as
		// topIndex 1.
		Assert.Contains("\"topIndex\":1", Ranger.Instance.avatar);
		Frames();
		// Destroying every transform and rebuilding stands in for a restart. The frame after the
		// rebuild lets the saved avatar load before it is read.
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
		Scene.Build();
		Frames();
		avatar = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo();
		Assert.Equal(1, avatar.getIntProperty(YOWAPP_AvatarInfo.TOP_INDEX_KEY));
		Assert.Equal(1, avatar.getIntProperty(YOWAPP_AvatarInfo.LEG_INDEX_KEY));
	}

	[Fact]
	public void TheChangingRoomChangesHeadTopLegsAndGenderAndNextKeepsThem()
	{
		ChooseAYowieAndEnterTheChangingRoom();
		int hair = Copy.getIntProperty(YOWAPP_AvatarInfo.HAIR_INDEX_KEY);
		Press("HeadNext");
		Assert.Equal(hair + 1, Copy.getIntProperty(YOWAPP_AvatarInfo.HAIR_INDEX_KEY));
		// Single throws unless exactly one child renderer has _Hair_ in its name, so this also
		// checks that the old hair was replaced rather than added to.
		Renderer shown = Copy.activeInstance.GetComponentsInChildren<Renderer>().Single(r => r.name.Contains("_Hair_"));
		Color colour = shown.material.color;
		// GameTest's points count y downwards, so this drags the right wheel down by 30% of the
		// screen height. The 60 frames let the colour settle.
		Drag("RightWheel", Gui("RightWheel").screenBounds.center + new Vector2(0, Screen.height * 0.3f));
		Frames(60);
		Assert.NotEqual(colour, shown.material.color);
		Assert.Equal(Copy.getColourProperty(YOWAPP_AvatarInfo.HAIR_COLOUR_KEY), shown.material.color);
		Press("HeadBack");
		Assert.Equal(hair, Copy.getIntProperty(YOWAPP_AvatarInfo.HAIR_INDEX_KEY));
		Press("TopBack");
		Assert.True(Copy.getIntProperty(YOWAPP_AvatarInfo.TOP_INDEX_KEY) > 0);
		Color skin = Copy.getColourProperty(YOWAPP_AvatarInfo.SKIN_COLOUR_KEY);
		Vector2 wheel = Gui("LeftWheel").screenBounds.center;
		Drag("LeftWheel", wheel + new Vector2(0, Screen.height * 0.3f));
		Frames(60);
		Assert.NotEqual(skin, Copy.getColourProperty(YOWAPP_AvatarInfo.SKIN_COLOUR_KEY));
		// The index is looked up before the press. Pressing the wheel steps back one tone and
		// wraps: with n tones, index 0 gives (0 + n - 1) % n = n - 1, the last tone.
		int tone = System.Array.IndexOf(SkinTones.colours, Copy.getColourProperty(YOWAPP_AvatarInfo.SKIN_COLOUR_KEY));
		Press("LeftWheel");
		Frames(60);
		Assert.Equal(SkinTones.colours[(tone + SkinTones.colours.Length - 1) % SkinTones.colours.Length], Copy.getColourProperty(YOWAPP_AvatarInfo.SKIN_COLOUR_KEY));
		bool male = Copy.getBoolProperty(YOWAPP_AvatarInfo.GENDER_KEY);
		// Pressing the other gender's button makes the flag flip whichever way it starts.
		Press(male ? "Girl" : "Boy");
		Assert.Equal(!male, Copy.getBoolProperty(YOWAPP_AvatarInfo.GENDER_KEY));
		Press("AvatarNext");
		Assert.Equal("EnterDetails", Location);
		Assert.Equal(!male, YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo().getBoolProperty(YOWAPP_AvatarInfo.GENDER_KEY));
		// The details screen has to fill in a username before going back to the builder.
		WaitFor(() => Ranger.Instance.Username != "");
		Frames(2);
		Press("DetailsBack");
		Press("Boy");
		Frames();
		Press("AvatarNext");
		Assert.Equal("EnterDetails", Location);
		// The gender saved by the first AvatarNext must still hold after going back, pressing Boy
		// and pressing AvatarNext again.
		Assert.Equal(!male, YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo().getBoolProperty(YOWAPP_AvatarInfo.GENDER_KEY));
	}

	[Fact]
	public void TheWelcomePageShowsTheRangerAndPlayGoesToTheHutWhichShowsTheLevelUp()
	{
		Ranger.Instance.Username = "hal";
		// 450 XP is expected to show as Level 2 with the XP bar half full (0.5 to two decimal
		// places).
		Ranger.Instance.UpdateXP(450, "test");
		Facades<FlowFacade>.Instance.FollowGlobalLink("Login");
		Facades<FlowFacade>.Instance.FollowLink("Login");
		Assert.Equal("WelcomeRanger", Location);
		Frames(60);
		// Projects the avatar through the hut camera. A z above 3 means it is more than 3 units in
		// front of the camera, and the rect check means it falls on screen.
		Vector3 seen = HubCameraManager.Instance.hutInteriorCamera.WorldToScreenPoint(YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject().transform.position);
		Assert.True(seen.z > 3f && new Rect(0, 0, Screen.width, Screen.height).Contains(seen));
		Assert.Equal("hal", Gui("WelcomeName").guiText);
		Assert.Equal("Level 2", Gui("WelcomeLevel").guiText);
		Assert.Equal(0.5f, Gui("WelcomeXPBar").width, 2);
		Assert.True(Gui("WelcomeBadge2").visible && !Gui("WelcomeBadge1").visible);
		Assert.True(Ranger.Instance.hasAccount);
		Press("WelcomePlay");
		Assert.Equal("LevelUp", Location);
	}

	[Fact]
	public void TheHubCameraSwitchesPlacesMovesThePlayerAndFocusesOnATarget()
	{
		HubCameraManager cameras = HubCameraManager.Instance;
		// SNAP switches at once, so the player's start position can be checked without running
		// frames.
		cameras.ChangeCamera(CameraLocation.FREE_ROAMING, CameraChangeType.SNAP);
		GameObject player = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
		Assert.Equal(cameras.playerStartPoint.position, player.transform.position);
		Assert.True(cameras.freeRoamCamera.gameObject.activeSelf && !cameras.hutInteriorCamera.gameObject.activeSelf);
		Assert.True(cameras.exteriorHubHideableObjects[0].activeSelf && !cameras.interiorHubHidableObjects[0].activeSelf);
		cameras.ChangeCamera(CameraLocation.HUT_INTERIOR, CameraChangeType.SNAP);
		// The hut interior is only checked after 100 frames, by which time the player must stand
		// on the hut spot.
		Frames(100);
		Assert.Equal(cameras.interiorPlayerHutSpot.position, player.transform.position);
		Assert.True(cameras.hutInteriorCamera.gameObject.activeSelf && cameras.interiorHubHidableObjects[0].activeSelf);
		Vector3 before = cameras.hutInteriorCamera.transform.position;
		cameras.focusCameraOn(player.transform, true, 0.5f);
		Frames(40);
		Assert.True(cameras.isFocused());
		Assert.True(Vector3.Distance(cameras.hutInteriorCamera.transform.position, player.transform.position) < 5f);
		cameras.undoFocus();
		Frames(40);
		Assert.False(cameras.isFocused());
		// undoFocus has to put the camera back exactly where it was before the focus.
		Assert.Equal(before, cameras.hutInteriorCamera.transform.position);
	}
}
