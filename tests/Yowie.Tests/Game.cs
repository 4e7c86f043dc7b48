using System;
using System.IO;
using System.Linq;
using Highwire.FlowSystem;
using UnityEngine;

/// <summary>
/// Runs the game from the start that the README gives, and acts as the player does.
/// </summary>
public abstract class GameTest
{
	protected StringWriter log = new StringWriter();

	protected GameTest()
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) UnityEngine.Object.DestroyImmediate(t.gameObject);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "yowie-tests-" + Path.GetRandomFileName());
		Application.loadedLevelName = "";
		Console.SetOut(log);
		Scene.Build();
	}

	protected static GUIEd_Object Gui(string name)
	{
		return Facades<GUILayoutFacade>.Instance.layout.GetComponentsInChildren<GUIEd_Object>(true).First(o => o.name == name);
	}

	protected static void Frames(int count = 1)
	{
		PlayerLoop.RunFrames(count);
	}

	static void Pointer(Vector2 at, bool down)
	{
		Input.mousePosition = new Vector3(at.x, Screen.height - at.y, 0);
		Input.SetMouseButton(0, down);
		Frames();
	}

	protected static void Press(string name, string releaseOn = null)
	{
		Pointer(Gui(name).screenBounds.center, true);
		Pointer(Gui(releaseOn ?? name).screenBounds.center, false);
	}

	protected static string Location
	{
		get { return Facades<FlowFacade>.Instance.CurrentLocation; }
	}
}
