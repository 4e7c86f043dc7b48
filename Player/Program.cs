// The host's part of the start, which Unity plays in the game: starts the web service's stand-in at the address
// the config names, loads the first scene, then runs frames and prints the texts on screen.
using System.Linq;
using System.Threading;
using Highwire.Ed.Json;
using Highwire.FlowSystem;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		new WebServiceStandIn((string)JsonLoader.data("config")["webService"]).Start();
		Scene.Build();
		// The first argument, if given, is the frame count. Anything that is not an integer makes
		// int.Parse throw.
		int frames = args.Length > 0 ? int.Parse(args[0]) : 50;
		for (int i = 0; i < frames; i++)
		{
			PlayerLoop.RunFrame();
			// Sleeps one time step per frame, so a step of 0.02 seconds waits 20 ms.
			Thread.Sleep((int)(Time.step * 1000));
		}
		GUILayoutFacade gui = Facades<GUILayoutFacade>.Instance;
		Debug.Log("Player: at [" + Facades<FlowFacade>.Instance.CurrentLocation + "] after " + frames + " frames, on screen:");
		// Lists only objects that are actually active and have non-empty text.
		foreach (GUIEd_Object obj in gui.layout.GetComponentsInChildren<GUIEd_Object>().Where(o => o.isActuallyActive && o.guiText != ""))
		{
			Debug.Log("  " + obj.screen.name + "/" + obj.name + ": " + obj.guiText);
		}
	}
}
