/*
 * Works out each GUI element's screen rectangle fresh every time it is asked for, by recursing up
 * through parent objects to the full screen and applying pixel or percent offsets and sizes, with
 * an optional centre anchor. Visibility and interactivity are also found by walking up the
 * parents, so hiding an ancestor hides its children and a screen can turn off input for all its
 * objects. Text metrics and the bottom-up world rectangle used for gizmos are derived from the
 * same bounds.
 */
using System.Linq;
using UnityEngine;

public enum MeasurementUnit
{
	Pixels,
	Percent
}

public enum AnchorMode
{
	Min,
	Center
}

public class GUIAnchor
{
	public enum LockAspect
	{
		None,
		Horizontal,
		Vertical,
		Width
	}

	public class ScreenCoordinate
	{
	}
}

public class GUIColoured
{
	public class ComplexColorValueKey
	{
	}
}

/// <summary>
/// The text laid out on a GUI object: its line height and where its last line ends.
/// </summary>
public class GUIEd_TextData
{
	public float _pLineHeight;
	public float bottomLine;
}

/// <summary>
/// One element of a GUI screen: a text, an image or a button. Its bounds are worked out from its offsets and
/// size (in pixels or in percent of its parent), its transform's position and its parent's bounds; y runs down
/// from the top of the screen. A width set in pixels holds until the object is
/// refreshed (a screen refreshes its objects as it opens).
/// </summary>
public class GUIEd_Object : MonoBehaviour
{
	public bool _visible = true;
	public string guiText = string.Empty;
	public Color topLeft = Color.white, topRight = Color.white, bottomLeft = Color.white, bottomRight = Color.white;
	public float xoffset, yoffset, width = 100f, height = 100f;
	public MeasurementUnit xoffsetunit, yoffsetunit, widthunit, heightunit;
	public AnchorMode anchorModeH, anchorModeV;
	public GUIAnchor.LockAspect lockaspect;
	public int zdepth, imagescalex = 1, imagescaley = 1;
	public float textscale = 1f, alphaInShader = 1f;
	public bool isInteractive = true;
	public Texture texture;
	public TexturePack texturePack;
	public string texturePackImage;
	public Color gizmoColor = Color.white;
	private string _textid;
	private GUIEd_TextData _textData = new GUIEd_TextData();
	/// <summary>
	/// A negative value means no override; any value of 0 or more replaces the computed width in
	/// screenBounds until Refresh() sets it back to -1.
	/// </summary>
	private float _pixelWidth = -1f;

	public bool visible
	{
		get { return _visible; }
		set { _visible = value; }
	}

	public bool isVisible
	{
		get { return _visible; }
		set { _visible = value; }
	}

	public string textid
	{
		get { return _textid; }
		set
		{
			_textid = value;
			// With no localisation facade the id itself becomes the shown text.
			guiText = Facades<LocalisationFacade>.Instance == null ? value : Facades<LocalisationFacade>.Instance.GetString(value);
		}
	}

	public GUIEd_Input input
	{
		get { return GetComponent<GUIEd_Input>(); }
	}

	public GUIEd_Object parent
	{
		get { return transform.parent == null ? null : transform.parent.GetComponent<GUIEd_Object>(); }
	}

	public GUIEd_Screen screen
	{
		get
		{
			// Starts at this object itself and returns null if no ancestor has a GUIEd_Screen.
			for (Transform t = transform; t != null; t = t.parent)
			{
				GUIEd_Screen s = t.GetComponent<GUIEd_Screen>();
				if (s != null) return s;
			}
			return null;
		}
	}

	public GUIEd_Camera GuiCamera
	{
		get { return Facades<GUILayoutFacade>.Instance == null ? null : Facades<GUILayoutFacade>.Instance.layout.guiCamera; }
	}

	public bool isActuallyActive
	{
		get
		{
			// The walk stops at the first parent without a GUIEd_Object, so ancestors above a
			// plain transform are covered only by activeInHierarchy.
			for (GUIEd_Object o = this; o != null; o = o.parent)
			{
				if (!o.visible) return false;
			}
			return gameObject.activeInHierarchy;
		}
	}

	public bool isReallyInteractive
	{
		get
		{
			GUIEd_Screen s = screen;
			// When the layout facade exists, its answer takes the place of this object's own
			// isInteractive flag.
			return isActuallyActive && (s == null || s.isInteractive)
				&& (Facades<GUILayoutFacade>.Instance == null ? isInteractive : Facades<GUILayoutFacade>.Instance.IsObjectInteractive(this));
		}
	}

	public Rect screenBounds
	{
		get
		{
			// Each call recomputes every ancestor's bounds, so the cost grows with nesting depth.
			Rect p = parent == null ? new Rect(0f, 0f, Screen.width, Screen.height) : parent.screenBounds;
			float h = heightunit == MeasurementUnit.Percent ? height / 100f * p.height : height;
			// Width is chosen in this order: pixel override, then LockAspect.Width as a ratio of
			// height (width 2 with h 50 gives 100), then percent of the parent, then pixels.
			float w = _pixelWidth >= 0f ? _pixelWidth : lockaspect == GUIAnchor.LockAspect.Width ? width * h : widthunit == MeasurementUnit.Percent ? width / 100f * p.width : width;
			float x = xoffsetunit == MeasurementUnit.Percent ? xoffset / 100f * p.width : xoffset;
			float y = yoffsetunit == MeasurementUnit.Percent ? yoffset / 100f * p.height : yoffset;
			// Centring adds the offset to the centred position: a parent at x 0 that is 200 wide,
			// with w 100, gives x = xoffset + 50.
			x += anchorModeH == AnchorMode.Center ? p.x + (p.width - w) / 2f : p.x;
			y += anchorModeV == AnchorMode.Center ? p.y + (p.height - h) / 2f : p.y;
			// Local y is subtracted because screen y runs down while transform y runs up.
			return new Rect(x + transform.localPosition.x, y - transform.localPosition.y, w, h);
		}
	}

	public float pixelWidth
	{
		get { return screenBounds.width; }
		set { _pixelWidth = value; }
	}

	public float pixelHeight
	{
		get { return screenBounds.height; }
		set { heightunit = MeasurementUnit.Pixels; height = value; }
	}

	public float pixelOffsetX
	{
		get { return screenBounds.x; }
		// Setting xoffset to 0 first makes screenBounds.x the position with no offset, so the
		// difference lands the object at value: a base of 30 and a value of 100 give an xoffset of
		// 70.
		set { xoffsetunit = MeasurementUnit.Pixels; xoffset = 0f; xoffset = value - screenBounds.x; }
	}

	/// <summary>
	/// The text wraps at the object's width, a character being half a line high; each line is the object's height.
	/// </summary>
	public GUIEd_TextData textData
	{
		get
		{
			_textData._pLineHeight = screenBounds.height;
			// A 100×20 object gets 20 / 2 = 10 characters per line, so 15 characters take 2 lines
			// and bottomLine is 40.
			int charsPerLine = Mathf.Max(1, Mathf.FloorToInt(screenBounds.width / Mathf.Max(1f, _textData._pLineHeight * 0.5f)));
			// Empty lines and null text still count as one line each.
			int lines = (guiText ?? "").Split('\n').Sum(l => Mathf.Max(1, Mathf.CeilToInt(l.Length / (float)charsPerLine)));
			_textData.bottomLine = lines * _textData._pLineHeight;
			return _textData;
		}
	}

	public Rect GetRawScreenBounds()
	{
		return screenBounds;
	}

	public Rect GetWorldSpaceRect()
	{
		Rect r = screenBounds;
		// Flips to bottom-up y: on a 600-pixel-high screen, a rect at y 100 with height 50 becomes
		// y 450.
		return new Rect(r.x, Screen.height - r.yMax, r.width, r.height);
	}

	public void Activate()
	{
		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	public GUIEd_Object AddChild(GUIEd_Object prefab, string childName)
	{
		GameObject child = (GameObject)Instantiate(prefab.gameObject);
		child.name = childName;
		child.transform.parent = transform;
		// Re-applied because assigning the parent keeps the world position.
		child.transform.localPosition = prefab.transform.localPosition;
		return child.GetComponent<GUIEd_Object>();
	}

	public GUIEd_Object GetGUIObject(string childName)
	{
		// Also searches inactive children, skips this object and returns the first name match.
		return GetComponentsInChildren<GUIEd_Object>(true).FirstOrDefault(o => o != this && o.name == childName);
	}

	public bool HasImageData()
	{
		return texture != null || (texturePack != null && texturePack.HasRect(texturePackImage));
	}

	public void CheckForImageData(bool force)
	{
		// Only logs a warning and changes nothing.
		if (texturePack != null && !texturePack.HasRect(texturePackImage))
		{
			Debug.LogWarning("GUIEd_Object " + name + ": texture pack " + texturePack.name + " has no image [" + texturePackImage + "]");
		}
	}

	public void SetTexturePackAsset(TexturePack pack)
	{
		texturePack = pack;
		texture = pack.texture;
	}

	public void Refresh()
	{
		_pixelWidth = -1f;
	}

	public void Refresh(bool force)
	{
	}

	public void PollAnchor()
	{
	}

	public void PollBounds()
	{
	}

	public void PollImageProperties()
	{
	}

	public void PollTextProperties()
	{
	}

	public void PollVertexColors()
	{
	}

	public void UpdateNodeValues()
	{
	}

	public void OnDraw(GUIEd_Camera guiCamera, Color colour)
	{
		Rect r = GetWorldSpaceRect();
		Gizmos.color = colour;
		GizmosPlus.drawRect(Vector3.zero, r);
	}
}
