/*
 * Gives screen scripts shared helpers for audio and for their GUIEd_Object widgets. Button presses
 * go through ButtonPressed to an overridable hook, and the default hook plays one click sound.
 * Ambient tracks go through one static AudioSource shared by all ScreenBase instances, so starting
 * a track on one screen stops the track another screen started. The static helpers set text, text
 * ids, textures, corner colours, alpha and visibility, and touch no audio. The audio calls do
 * nothing while AudioFacade.Instance is null.
 */
using UnityEngine;

/// <summary>
/// The base of every screen script: the screen it sits on, and the helpers that set its GUI objects.
/// </summary>
public class ScreenBase : MonoBehaviour
{
	protected const string EXTERIOR_AMBIENT_TRACK_NAME = "ambience_exterior";
	protected const string INTERIOR_AMBIENT_TRACK_NAME = "ambience_interior";
	protected const string GENERIC_AMBIENT_TRACK_NAME = "ambience_generic";
	protected const string QUIZ_AMBIENT_TRACK_NAME = "ambience_quiz";
	protected const string MAIN_MENU_MUSIC = "music_main_menu";
	private const string BUTTON_PRESSED_SOUND = "gui_button";

	/// <summary>
	/// The ambient source that plays now, or null after a stop or after a start made while
	/// AudioFacade.Instance was null.
	/// </summary>
	private static AudioSource _ambientTrack;

	public GUIEd_Screen screen
	{
		// Looks the component up on each access and gives null if this GameObject has no
		// GUIEd_Screen.
		get { return GetComponent<GUIEd_Screen>(); }
	}

	internal void ButtonPressed(GUIEd_Object button)
	{
		onButtonPressedSound(button);
	}

	protected virtual void onButtonPressedSound(GUIEd_Object buttonPressed)
	{
		if (AudioFacade.Instance != null)
		{
			AudioFacade.Instance.PlaySound(BUTTON_PRESSED_SOUND);
		}
	}

	protected void playNewAmbientTrack(string trackName)
	{
		// The old track is stopped even when no new one can start, so at most one track started
		// here plays at a time.
		stopAllAmbientTracks();
		if (AudioFacade.Instance != null)
		{
			_ambientTrack = AudioFacade.Instance.PlaySound(trackName, null, 1f, 0f, true, 1f);
		}
	}

	protected void stopAllAmbientTracks()
	{
		if (_ambientTrack != null)
		{
			_ambientTrack.Stop();
			_ambientTrack = null;
		}
	}

	public static void setTextOnObject(GUIEd_Object obj, string text)
	{
		if (obj == null)
		{
			// A null object only logs a warning with the text and returns.
			Debug.LogWarning("ScreenBase: no GUI object to show [" + text + "]");
			return;
		}
		obj.guiText = text;
	}

	public static void setLocalTextOnObject(GUIEd_Object obj, string key)
	{
		if (obj == null)
		{
			Debug.LogWarning("ScreenBase: no GUI object to show [" + key + "]");
			return;
		}
		obj.textid = key;
	}

	public static void setVisibilityOnObject(GUIEd_Object obj, bool isVisible)
	{
		obj.visible = isVisible;
	}

	public static void changeGUIObjectTexture(GUIEd_Object obj, string textureName)
	{
		// The cast gives null when the asset is missing or is not a Texture2D, and that null is
		// passed on as the texture.
		changeGUIObjectTexture(obj, Resources.Load(textureName) as Texture2D);
	}

	public static void changeGUIObjectTexture(GUIEd_Object obj, Texture2D texture)
	{
		obj.texturePack = null;
		obj.texture = texture;
	}

	public static void setColourOnGUIObject(GUIEd_Object obj, Color colour)
	{
		// The chained assignment gives all four corners the same colour.
		obj.topLeft = obj.topRight = obj.bottomLeft = obj.bottomRight = colour;
	}

	public static void setAlphaOnGUIObject(GUIEd_Object obj, float alpha)
	{
		// Each corner keeps its own RGB, and only the alpha is replaced.
		obj.topLeft = new Color(obj.topLeft.r, obj.topLeft.g, obj.topLeft.b, alpha);
		obj.topRight = new Color(obj.topRight.r, obj.topRight.g, obj.topRight.b, alpha);
		obj.bottomLeft = new Color(obj.bottomLeft.r, obj.bottomLeft.g, obj.bottomLeft.b, alpha);
		obj.bottomRight = new Color(obj.bottomRight.r, obj.bottomRight.g, obj.bottomRight.b, alpha);
	}

	/// <summary>
	/// Colours the object at a point (0 to 1) of a cycle through the colours.
	/// </summary>
	public static void setColourFromArrayOnGUIObject(GUIEd_Object obj, Color[] colours, float cycle)
	{
		// For example, with 4 colours and cycle 0.6, position is 2.4 and index is 2, so the blend
		// is 40% from colours[2] toward colours[3]. At cycle 1, position 4 wraps to index 0 with
		// fraction 0, giving colours[0]. The last colour blends back toward the first. colours
		// must not be empty, or the int modulo divides by zero.
		float position = Mathf.Clamp01(cycle) * colours.Length;
		int index = Mathf.FloorToInt(position) % colours.Length;
		setColourOnGUIObject(obj, Color.Lerp(colours[index], colours[(index + 1) % colours.Length], position - Mathf.FloorToInt(position)));
	}

	/// <summary>
	/// Shows the first count objects and hides the rest.
	/// </summary>
	protected void setGUIObjectArrayVisibility(GUIEd_Object[] objs, int count)
	{
		for (int i = 0; i < objs.Length; i++)
		{
			// A count of 0 or less hides every object, and a count at or above the length shows
			// every object.
			objs[i].visible = i < count;
		}
	}

	/// <summary>
	/// Shows only the object at index (none for -1).
	/// </summary>
	public static void setGUIObjectVisibilityInArray(GUIEd_Object[] objs, int index)
	{
		for (int i = 0; i < objs.Length; i++)
		{
			objs[i].visible = i == index;
		}
	}

	protected void setGUIObjectVisibilityInArrayWithAlpha(GUIEd_Object[] objs, int index, float alpha)
	{
		setGUIObjectVisibilityInArray(objs, index);
		// The range check lets -1 or an out-of-range index hide everything without touching any
		// alpha.
		if (index >= 0 && index < objs.Length)
		{
			setAlphaOnGUIObject(objs[index], alpha);
		}
	}
}
