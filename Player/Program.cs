// The host's part of the start, which Unity plays in the game: creates what the first scene holds, then runs frames.
using Highwire.FlowSystem;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		new GameObject("Bootstrap").AddComponent<Bootstrap>();
		int frames = args.Length > 0 ? int.Parse(args[0]) : 50;
		PlayerLoop.RunFrames(frames);
		Debug.Log("Player: at [" + FlowFacade.Instance.CurrentLocation + "] after " + frames + " frames");
	}
}
