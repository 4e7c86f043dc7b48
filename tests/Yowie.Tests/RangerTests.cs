/*
 * Drives ranger accounts against the fake web service: registration, login, password reset,
 * deactivation, progress saving and logout. Before each test the constructor calls
 * ReachTheParentsPage and dismisses the message. Register signs a ranger up through
 * WebServiceFacade with whatever name is already set on Ranger.Instance, then signs out, so LogIn
 * can reach the login page and type only a password. Tests then read the service's records by the
 * id Register returned.
 */
using System.Collections.Generic;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class RangerTests : GameTest
{
	public RangerTests()
	{
		ReachTheParentsPage();
		Press("MessageButton");
		Frames();
	}

	static WebServiceFacade Web
	{
		get { return Facades<WebServiceFacade>.Instance; }
	}

	string Register(string name, string password)
	{
		// register takes the ranger object rather than a name, which is why each caller sets
		// Ranger.Instance.Username first.
		Web.register(null, null, Ranger.Instance, password, "mum@example.com");
		WaitFor(() => Web.IsSignedIn);
		Ranger.Instance.SignOut();
		// Derives the id from the service's record count, so the first registration gives "1"; a
		// null return means the newest past username is not the expected name.
		return Ranger.Instance.pastUsernames[0] == name ? service.Rangers.Count + "" : null;
	}

	void LogIn(string password)
	{
		// NavHub leads to Login only while signed out; the name field is left as it is and only
		// the password is typed.
		Press("NavHub");
		Assert.Equal("Login", Location);
		Frames();
		Type("Password", password);
		Press("LoginButton");
	}

	[Fact]
	public void LoggingInLoadsTheRangerAndAWrongPasswordShowsThePopup()
	{
		Ranger.Instance.Username = "bob";
		Register("bob", "secret");
		LogIn("wrong");
		WaitFor(() => Gui("LoginPopup").visible);
		Assert.Equal("That name and password don't match. Try again!", Gui("LoginPopupTitle").guiText);
		Assert.Equal("Login", Location);
		Press("LoginPopup");
		Assert.False(Gui("LoginPopup").visible);
		Type("Password", "secret");
		Press("LoginButton");
		WaitFor(() => Location == "WelcomeRanger");
		Assert.Equal("bob", Ranger.Instance.Username);
		Assert.True(Web.IsSignedIn && Ranger.Instance.hasAccount);
	}

	[Fact]
	public void ForgottenResetAndDeactivateSendTheirRequestsAndShowTheResult()
	{
		Ranger.Instance.Username = "amy";
		string id = Register("amy", "old");
		LogIn("x");
		WaitFor(() => Gui("LoginPopup").visible);
		Press("LoginPopup");
		Press("ForgottenButton");
		Type("EmailInput", "nobody@example.com");
		Press("SendButton");
		WaitFor(() => Gui("ForgottenPopup").visible);
		Assert.Equal("We couldn't find a ranger with that e-mail.", Gui("ForgottenPopupTitle").guiText);
		// Hides the popup directly instead of pressing it, so the next send starts with no popup
		// showing.
		Gui("ForgottenPopup").visible = false;
		Type("EmailInput", "mum@example.com");
		Press("SendButton");
		WaitFor(() => Gui("ForgottenPopupTitle").guiText.Contains("mum@example.com"));

		// The reset and deactivate pages take their ranger from these two fields rather than from
		// a signed-in session.
		ExternalMessageHandler.Instance.inputUserId = id;
		ExternalMessageHandler.Instance.inputUsername = "amy";
		Facades<FlowFacade>.Instance.FollowGlobalLink("ResetPassword");
		Frames(2);
		Assert.Equal("Hi amy, choose a new password.", Gui("ResetIntro").guiText);
		Type("NewPassword", "new");
		Type("ConfirmPassword", "new");
		Press("ResetSend");
		WaitFor(() => Gui("ResetPopup").visible);
		Assert.Equal("Done, amy! Log in with your new password.", Gui("ResetPopupTitle").guiText);
		Assert.Equal("new", service.Rangers[id]["password"]);

		Facades<FlowFacade>.Instance.FollowGlobalLink("Deactivate");
		Frames(2);
		Press("DeactivateSend");
		WaitFor(() => Gui("DeactivateIntro").guiText == "The account is closed.");
		Assert.Equal("0", service.Rangers[id]["active"]);

		// Changing only the name field changes the text on both pages, so their greeting follows
		// inputUsername.
		ExternalMessageHandler.Instance.inputUsername = "ben";
		Facades<FlowFacade>.Instance.FollowGlobalLink("ResetPassword");
		Frames(2);
		Assert.Equal("Hi ben, choose a new password.", Gui("ResetIntro").guiText);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Deactivate");
		Frames(2);
		Assert.Equal("Do you want to close the account of ben?", Gui("DeactivateIntro").guiText);
	}

	[Fact]
	public void ProgressWaitsForSignInThenReachesTheServiceAndFailuresAreReported()
	{
		Ranger.Instance.Username = "cat";
		string id = Register("cat", "pw");
		Ranger.Instance.UpdateXP(150, "quiz");
		Ranger.Instance.UpdateCrystalsEarned(5, "quiz");
		Ranger.Instance.UpdateQuestionsAnswered(3);
		Frames(20);
		// Progress made while signed out has not reached the service after 20 steps; the xp,
		// crystals and answered questions arrive only after LogIn.
		Assert.Equal("0", service.Rangers[id]["xp"]);
		LogIn("pw");
		WaitFor(() => service.Rangers[id]["quizTotal"] == "3");
		Assert.Equal("150", service.Rangers[id]["xp"]);
		// 150 XP must put the ranger at level 2 on the service.
		Assert.Equal("2", service.Rangers[id]["level"]);
		Assert.Equal("5", service.Rangers[id]["crystals"]);
		Web.saveGame(null, null, Ranger.Instance, "FruitFlinger", 4, 2, 10);
		WaitFor(() => service.Rangers[id]["games"].Contains("\"FruitFlinger\":4"));
		// Saving a game result must leave the xp and crystal totals already stored unchanged.
		Assert.Equal("150", service.Rangers[id]["xp"]);
		Assert.Equal("5", service.Rangers[id]["crystals"]);

		// Stopping the fake service makes the next save fail, and that failure must surface as the
		// weak-connection message.
		service.Stop();
		Ranger.Instance.UpdateCrystalsEarned(1, "quiz");
		WaitFor(() => Gui("MessageText").guiText == "The connection is weak. Try again soon!" && Gui("Message").visible);
	}

	[Fact]
	public void LoggingOutWaitsForThePendingSaves()
	{
		Ranger.Instance.Username = "dan";
		string id = Register("dan", "pw");
		LogIn("pw");
		WaitFor(() => Web.IsSignedIn);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Parents");
		// Five saves of 7 crystals each are queued just before logging out; a service total of 35
		// shows none was dropped while the spinner showed.
		for (int i = 0; i < 5; i++) Ranger.Instance.UpdateCrystalsEarned(7, "game");
		Press("NavHub");
		Assert.Equal("ConfirmLogout", Location);
		Press("ConfirmLogout");
		Assert.True(Gui("ConfirmSpinner").visible);
		WaitFor(() => Location == "Login");
		WaitFor(() => service.Rangers[id]["crystals"] == "35");
		Assert.False(Web.IsSignedIn);
		Assert.Equal("", Ranger.Instance.id);
	}

	[Fact]
	public void TheMenuBarLaysOutItsButtonsShowsScoresMutesAndFollowsLinks()
	{
		Assert.True(Gui("NavHub").visible && Gui("Parents").visible && !Gui("RangerLevel").visible);
		Assert.Equal("Log in", Gui("IconLogin").guiText);
		Press("NavAudio");
		Assert.True(AudioFacade.Instance.muted && Gui("AudioOff").visible && !Gui("AudioOn").visible);
		Press("NavHub");
		Assert.Equal("Login", Location);
		Assert.False(Gui("NavHub").visible);
		Ranger.Instance.UpdateCrystalsEarned(12, "test");
		// Refresh is called so the menu bar redraws the crystal count of 12 and the level set
		// above.
		Facades<GUILayoutFacade>.Instance.Refresh();
		Assert.Equal("12", Gui("Crystals").guiText);
		Assert.Equal("1", Gui("Level").guiText);
		Press("Parents");
		Assert.Equal("Parents", Location);
	}

	[Fact]
	public void RegisteringGeneratesANameRefusesBadDetailsAndRegistersGoodOnes()
	{
		Press("NavHub");
		Press("NewMemberButton");
		Assert.Equal("ChooseYowie", Location);
		Press("Yowie_NAP");
		Press("YowieSave");
		Press("Boy");
		Assert.Equal("AvatarBuilder", Location);
		Press("AvatarNext");
		Assert.Equal("EnterDetails", Location);
		WaitFor(() => Ranger.Instance.Username != "");
		Frames(2);
		Press("DetailsSave");
		Frames(2);
		Assert.Equal("Your password needs at least 5 letters.", Gui("MessageText").guiText);
		Press("MessageButton");
		Frames(2);
		Type("NewPassword1", "se&cr=et");
		Type("ParentEmail", "mum@example.com");
		Type("ConfirmEmail", "dad@example.com");
		Press("DetailsSave");
		Frames(2);
		Assert.Equal("The two e-mail addresses don't match.", Gui("MessageText").guiText);
		// The two refused attempts must not have sent any register request to the service.
		Assert.DoesNotContain(service.Received, r => r.GetValueOrDefault("command") == "register");
		Press("MessageButton");
		Frames(2);
		Type("ConfirmEmail", "mum@example.com");
		string taken = Ranger.Instance.Username;
		// Seeding record "1" with the generated name makes the service refuse it; after NewName
		// the registration lands in record "2".
		service.Rangers["1"] = new Dictionary<string, string> { ["username"] = taken };
		Press("DetailsSave");
		WaitFor(() => Gui("Message").visible && Gui("MessageText").guiText == "That name can't be saved. Press New name and try again!");
		Press("MessageButton");
		Frames(2);
		Press("NewName");
		WaitFor(() => Ranger.Instance.Username != taken);
		Press("DetailsSave");
		WaitFor(() => Location == "WelcomeRanger");
		Assert.Equal(Ranger.Instance.Username, service.Rangers["2"]["username"]);
		// A password containing & and = must arrive unchanged and still work for a later login.
		Assert.Equal("se&cr=et", service.Rangers["2"]["password"]);
		Assert.Contains("Ranger", Ranger.Instance.Username);
		Ranger.Instance.SignOut();
		Facades<FlowFacade>.Instance.FollowGlobalLink("Login");
		Frames();
		Type("Password", "se&cr=et");
		Press("LoginButton");
		WaitFor(() => Location == "WelcomeRanger" && Web.IsSignedIn);
	}

	[Fact]
	public void ChoosingARangerSetsTheGenderAndGoesOn()
	{
		Press("NavHub");
		Press("NewMemberButton");
		Press("Yowie_NAP");
		Press("YowieSave");
		Assert.Equal("ChooseRanger", Location);
		Press("Girl");
		Assert.Equal(GameDefines.GENDER.GIRL, Ranger.Instance.Gender);
		Assert.Equal("AvatarBuilder", Location);
	}
}
