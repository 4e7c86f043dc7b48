using LitJson;
using UnityEngine;

/// <summary>
/// The game's text by key, read from the "strings" JSON data. A missing key gives the key itself.
/// </summary>
public class LocalisationFacade : MonoBehaviour
{
	private JsonData _strings;

	void Awake()
	{
		_strings = JsonLoader.data("strings");
	}

	public string GetString(string key)
	{
		JsonData text = _strings.TryGet(key);
		if (text == null)
		{
			Debug.LogWarning("LocalisationFacade: no string for [" + key + "]");
			return key;
		}
		return (string)text;
	}

	public void ApplyMacros(ref string text)
	{
		if (Ranger.Instance != null)
		{
			text = text.Replace("[username]", Ranger.Instance.Username);
		}
	}
}
