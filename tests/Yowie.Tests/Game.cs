using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Highwire.Ed.Json;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the game from the start that the README gives, and acts as the player does.
/// </summary>
public abstract class GameTest
{
	/// <summary>
	/// Console output from the constructor on lands here, so tests can assert on messages the game
	/// logs.
	/// </summary>
	protected StringWriter log = new StringWriter();
	protected static WebServiceStandIn service;


	protected GameTest()
	{
		service?.Stop();
		service = new WebServiceStandIn((string)JsonLoader.data("config")["webService"]);
		service.Start();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) UnityEngine.Object.DestroyImmediate(t.gameObject);
		// A random folder per test keeps one test's saves from loading in another.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "yowie-tests-" + Path.GetRandomFileName());
		Application.loadedLevelName = "";
		Input.SetMouseButton(0, false);
		PlayerLoop.Restart();
		Console.SetOut(log);
		Scene.Build();
	}

	protected static GUIEd_Object Gui(string name)
	{
		// Searches inactive objects too, and takes the first with the name. First throws if there
		// is none.
		return Facades<GUILayoutFacade>.Instance.layout.GetComponentsInChildren<GUIEd_Object>(true).First(o => o.name == name);
	}

	protected static void Frames(int count = 1)
	{
		PlayerLoop.RunFrames(count);
	}

	protected static void WaitFor(Func<bool> done)
	{
		// Allows up to 1000 frames with a 5 ms sleep each, then asserts, so a timeout fails the
		// test.
		for (int i = 0; i < 1000 && !done(); i++)
		{
			Frames();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(done());
	}

	protected static void ReachTheParentsPage()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		Frames();
		Press("Parents");
		Assert.Equal("Parents", Facades<FlowFacade>.Instance.CurrentLocation);
		Frames(2);
	}

	protected static void SignIn(string name)
	{
		if (!service.Rangers.Values.Any(r => r["username"] == name))
		{
			// New ids count on from the existing records: with two rangers stored, the new one
			// gets id "3".
			string id = "" + (service.Rangers.Count + 1);
			service.Rangers[id] = new Dictionary<string, string> { ["id"] = id, ["username"] = name, ["password"] = "pw", ["parentEmail"] = "", ["gender"] = "GIRL", ["yowie"] = "NAP", ["avatar"] = "", ["level"] = "1", ["xp"] = "0", ["crystals"] = "0", ["crystalsTotal"] = "0", ["quiz"] = "0", ["quizTotal"] = "0", ["stickersOwned"] = "", ["games"] = "{}", ["active"] = "1" };
		}
		if (Location != "Login")
		{
			Press("NavHub");
		}
		Frames();
		Type("Username", name);
		Type("Password", "pw");
		Press("LoginButton");
		WaitFor(() => Location == "WelcomeRanger");
		Frames(2);
	}

	protected static void LogOut()
	{
		Press("NavHub");
		Assert.Equal("ConfirmLogout", Location);
		Press("ConfirmLogout");
		WaitFor(() => Location == "Login");
	}

	protected static void Type(string field, string text)
	{
		Press(field);
		// Thirty backspaces clear up to 30 existing characters before the text is typed.
		Input.Type(new string('\b', 30) + text);
		Frames();
	}

	protected static void Pointer(Vector2 at, bool down)
	{
		// Callers give points with y counting down from the top, while the mouse counts y up from
		// the bottom. For example, (0, 0) becomes (0, Screen.height).
		Input.mousePosition = new Vector3(at.x, Screen.height - at.y, 0);
		Input.SetMouseButton(0, down);
		Frames();
	}

	protected static void Drag(string name, Vector2 to)
	{
		Vector2 from = Gui(name).screenBounds.center;
		Pointer(from, true);
		// Moves in five steps of one frame each. From x 0 to x 100 it passes 20, 40, 60, 80 and
		// 100, then releases.
		for (int i = 1; i <= 5; i++) Pointer(from + (to - from) * (i / 5f), true);
		Pointer(to, false);
	}

	protected static void Press(string name, string releaseOn = null)
	{
		Pointer(Gui(name).screenBounds.center, true);
		// Releasing over a different object lets tests check a press that ends off its button.
		Pointer(Gui(releaseOn ?? name).screenBounds.center, false);
	}

	protected static string Location
	{
		get { return Facades<FlowFacade>.Instance.CurrentLocation; }
	}
}
