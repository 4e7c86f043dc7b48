using UnityEngine;

public enum ResourceSet
{
	All
}

public class GUIObjectImageData
{
	public static bool FullRefreshMode;
}

/// <summary>
/// A bitmap font, named by its face in the font file's info line.
/// </summary>
public class GUIFont
{
	private TextAsset _font;

	public GUIFont(TextAsset font)
	{
		_font = font;
	}

	public string _pFontName { get; private set; }

	public void Initialise()
	{
		string text = _font.text;
		int face = text.IndexOf("face=\"");
		_pFontName = face < 0 ? _font.name : text.Substring(face + 6, text.IndexOf('"', face + 6) - face - 6);
	}
}

/// <summary>
/// Debug lines shown on screen for a while; here they go to the log.
/// </summary>
public class GUIDebugManager
{
	private static GUIDebugManager _instance = new GUIDebugManager();

	public static GUIDebugManager Instance
	{
		get { return _instance; }
	}

	public void AddElement(int id, string text, float duration)
	{
		Debug.Log("GUIDebug [" + id + "] " + text);
	}
}
