/*
 * Checks the core services beneath the screens: start-up order read from the captured console log,
 * link following and location-change handlers, progress kept across a rebuild, the XOR encryption
 * round trip, and string lookup. Each test inherits GameTest, so it starts from a fresh scene with
 * console output collected in log.
 */
using System.Collections.Generic;
using Highwire.FlowSystem;
using LitJson;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
	/// <summary>
	/// Records each call as "priority:previous&gt;current:screen". The list order then shows the
	/// order in which the flow facade called the handlers.
	/// </summary>
	class Handler : ILocationHandler
	{
		public List<string> calls;
		public int locationChangePriority { get; set; }

		public void ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
		{
			calls.Add(locationChangePriority + ":" + previous + ">" + current + ":" + currentLocationData["screen"]);
		}
	}

	[Fact]
	public void TheStartRunsTheQueueThenFollowsTheFirstLinks()
	{
		new GameObject("Backdrop").transform.parent = Object.FindObjectsOfType<GUILoader>()[0].transform;
		Frames(2);
		Assert.Equal("LoadingScreen", Location);
		WaitFor(() => Location == "IntroScreen");
		Assert.Equal("Main", Application.loadedLevelName);
		string started = log.ToString();
		// Log positions prove that the web service facade starts and initialises before the GUI
		// loader starts.
		Assert.True(started.IndexOf("starting WebServiceFacade") < started.IndexOf("WebServiceFacade: Initialise"));
		Assert.True(started.IndexOf("WebServiceFacade: Initialise") < started.IndexOf("starting GUILoader"));
	}

	[Fact]
	public void LinksMoveToTheirLocationAndTellEachHandlerInPriorityOrder()
	{
		ReachTheParentsPage();
		var calls = new List<string>();
		FlowFacade flow = Facades<FlowFacade>.Instance;
		flow.AddLocationChangeTarget(new Handler { calls = calls, locationChangePriority = -3 });
		flow.AddLocationChangeTarget(new Handler { calls = calls, locationChangePriority = -10 });
		flow.FollowLink("Back");
		Assert.Equal("IntroScreen", flow.CurrentLocation);
		// Priority -3 was added before -10, yet -10 runs first, so handlers are called in
		// ascending priority, not in the order they were added.
		Assert.Equal(new[] { "-10:Parents>IntroScreen:IntroScreen", "-3:Parents>IntroScreen:IntroScreen" }, calls);
		// An unknown link leaves the location unchanged, calls no handler and logs a message.
		flow.FollowLink("Nowhere");
		Assert.Equal("IntroScreen", flow.CurrentLocation);
		Assert.Equal(2, calls.Count);
		Assert.Contains("no link [Nowhere]", log.ToString());
	}

	[Fact]
	public void ProgressComesBackAfterARestart()
	{
		Frames();
		Ranger.Instance.UpdateXP(1500, "test");
		Ranger.Instance.UpdateGameData("FruitFlinger", 3);
		Assert.Equal(3, Ranger.Instance.level);
		Frames();
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
		Scene.Build();
		// Straight after the rebuild XP reads 0. One frame later the saved 1500 XP and level 3 are
		// loaded back.
		Assert.Equal(0, Ranger.Instance.xp);
		Frames();
		Assert.Equal(1500, Ranger.Instance.xp);
		Assert.Equal(3, Ranger.Instance.level);
		Assert.Equal(3, Ranger.Instance.GetGameData("FruitFlinger"));
	}

	[Fact]
	public void EncryptedTextDecryptsBack()
	{
		string encrypted = null, decrypted = null;
		SaveDataFacade save = Facades<SaveDataFacade>.Instance;
		// In asynchronous mode the result arrives through the callback, so a frame must run before
		// encrypted is set.
		save.Encrypt(EncryptionType.XOR, "&command=login&e=1", "webservice", s => encrypted = s, Encryption.ExecutionMode.Asynchronous, "test");
		Frames();
		Assert.NotEqual("&command=login&e=1", encrypted);
		save.Decrypt(EncryptionType.XOR, encrypted, "webservice", s => decrypted = s, Encryption.ExecutionMode.Asynchronous, "test");
		Frames();
		Assert.Equal("&command=login&e=1", decrypted);
	}

	[Fact]
	public void StringsAreFoundByKeyAndAMissingKeyShowsItself()
	{
		LocalisationFacade strings = Facades<LocalisationFacade>.Instance;
		Assert.Equal("Enter your code", strings.GetString("IntroScreen/EnterCode"));
		// A missing key comes back as the key text itself.
		Assert.Equal("No/SuchKey", strings.GetString("No/SuchKey"));
	}
}
