/*
 * Shows a portrait by loading the "CamAndPosition" prefab from Resources on first use and
 * instantiating it far off at (1000, 1000, 1000), turned 90 degrees about Y. It then limits the
 * prefab's child camera to a screen rectangle and asks the facade to place the current player's
 * avatar at that same position and rotation. clearPortrait destroys the camera rig and resets the
 * static references.
 */
using System;
using UnityEngine;

public class AvatarPortrait
{
	private static GameObject camAndPosition;

	private static GameObject camAndPositionInstance;

	private static Camera portraitCam;

	private static Light underlight;

	private static void getPrefab()
	{
		AvatarPortrait.camAndPosition = (GameObject)Resources.Load("CamAndPosition");
	}

	public static void showPortrait(Rect screenRect, bool isHeadOnly = false)
	{
		if (AvatarPortrait.camAndPosition == null)
		{
			AvatarPortrait.getPrefab();
		}
		Vector3 portraitPosition = new Vector3(1000f, 1000f, 1000f);
		Quaternion portraitRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
		AvatarPortrait.camAndPositionInstance = (GameObject)UnityEngine.Object.Instantiate(AvatarPortrait.camAndPosition, portraitPosition, portraitRotation);
		AvatarPortrait.portraitCam = AvatarPortrait.camAndPositionInstance.GetComponentInChildren<Camera>();
		AvatarPortrait.underlight = AvatarPortrait.camAndPositionInstance.GetComponentInChildren<Light>();

		// Flips y from a top-left origin to Unity's bottom-left pixel origin; with Screen.height
		// 800, y 100 and height 200, y becomes 800 - 300 = 500.
		screenRect.y = Screen.height - (screenRect.y + screenRect.height);
		AvatarPortrait.portraitCam.pixelRect = screenRect;
		YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject(portraitPosition, portraitRotation);
	}
	public static void clearPortrait()
	{
		// Calling this with no portrait shown does nothing.
		if (AvatarPortrait.camAndPositionInstance == null)
		{
			return;
		}
		AvatarPortrait.portraitCam = null;
		AvatarPortrait.underlight = null;
		// Destroy cannot run in edit mode, so the editor path uses DestroyImmediate instead.
		if (Application.isPlaying)
		{
			UnityEngine.Object.Destroy(AvatarPortrait.camAndPositionInstance);
		}
		else
		{
			UnityEngine.Object.DestroyImmediate(AvatarPortrait.camAndPositionInstance);
		}
		AvatarPortrait.camAndPositionInstance = null;
	}
}
