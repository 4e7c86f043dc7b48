using System.Collections.Generic;
using System.IO;
using Highwire.FlowSystem;
using LitJson;
using UnityEngine;
using Xunit;

public class CoreTests
{
	public CoreTests()
	{
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "yowie-tests-" + Path.GetRandomFileName());
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
	}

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
	public void TheStartReachesTheFlowsFirstLocation()
	{
		PlayerLoop.RunFrames(2);
		Assert.Equal("IntroScreen", FlowFacade.Instance.CurrentLocation);
	}

	[Fact]
	public void LinksMoveToTheirLocationAndTellEachHandlerInPriorityOrder()
	{
		var calls = new List<string>();
		FlowFacade flow = Facades<FlowFacade>.Instance;
		flow.AddLocationChangeTarget(new Handler { calls = calls, locationChangePriority = -1 });
		flow.AddLocationChangeTarget(new Handler { calls = calls, locationChangePriority = -6 });
		PlayerLoop.RunFrames(2);
		flow.FollowLink("Play");
		Assert.Equal("LoginScreen", flow.CurrentLocation);
		Assert.Equal(new[] { "-6:>IntroScreen:IntroScreen", "-1:>IntroScreen:IntroScreen", "-6:IntroScreen>LoginScreen:LoginScreen", "-1:IntroScreen>LoginScreen:LoginScreen" }, calls);
		flow.FollowLink("Nowhere");
		Assert.Equal("LoginScreen", flow.CurrentLocation);
		Assert.Equal(4, calls.Count);
	}

	[Fact]
	public void ProgressComesBackAfterARestart()
	{
		PlayerLoop.RunFrame();
		Ranger.Instance.UpdateXP(1500, "test");
		Ranger.Instance.UpdateGameData("FruitFlinger", 3);
		Assert.Equal(3, Ranger.Instance.level);
		PlayerLoop.RunFrame();
		Object.DestroyImmediate(GameObject.FindObjectsOfType<Bootstrap>()[0].gameObject);
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
		Assert.Equal(0, Ranger.Instance.xp);
		PlayerLoop.RunFrame();
		Assert.Equal(1500, Ranger.Instance.xp);
		Assert.Equal(3, Ranger.Instance.level);
		Assert.Equal(3, Ranger.Instance.GetGameData("FruitFlinger"));
	}

	[Fact]
	public void EncryptedTextDecryptsBack()
	{
		string encrypted = null, decrypted = null;
		SaveDataFacade save = Facades<SaveDataFacade>.Instance;
		save.Encrypt(MirevexEncryption.XOR, "&command=login&e=1", "webservice", s => encrypted = s, Encryption.ExecutionMode.Asynchronous, "test");
		PlayerLoop.RunFrame();
		Assert.NotEqual("&command=login&e=1", encrypted);
		save.Decrypt(MirevexEncryption.XOR, encrypted, "webservice", s => decrypted = s, Encryption.ExecutionMode.Asynchronous, "test");
		PlayerLoop.RunFrame();
		Assert.Equal("&command=login&e=1", decrypted);
	}

	[Fact]
	public void StringsAreFoundByKeyAndAMissingKeyShowsItself()
	{
		LocalisationFacade strings = Facades<LocalisationFacade>.Instance;
		Assert.Equal("Enter your code", strings.GetString("IntroScreen/EnterCode"));
		Assert.Equal("No/SuchKey", strings.GetString("No/SuchKey"));
	}
}
