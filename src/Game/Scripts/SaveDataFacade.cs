using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

public enum EncryptionType
{
	XOR
}

public class Encryption
{
	public enum ExecutionMode
	{
		Asynchronous
	}
}

public interface IPersistent
{
	string persistenceKey { get; }
	string saveData { get; }
}

/// <summary>
/// A behaviour whose data the SaveDataFacade keeps: loaded when it is found, saved when it is marked for save.
/// </summary>
public class PersistentBehaviour : MonoBehaviour, IPersistent
{
	public bool markedForSave;

	public virtual bool isGlobal
	{
		get { return true; }
	}

	public virtual string persistenceKey
	{
		get { return name; }
	}

	public virtual bool doUsePlayerPrefs
	{
		get { return true; }
	}

	protected virtual string GetSaveData()
	{
		return null;
	}

	public virtual void Load(JsonData data)
	{
	}

	/// <summary>
	/// Loads the saved text, which may come wrapped in quotes.
	/// </summary>
	public void FromString(string data)
	{
		// A single quote character on its own is kept. Empty or null text loads null.
		if (data != null && data.Length > 1 && data[0] == '"' && data[data.Length - 1] == '"')
		{
			data = data.Substring(1, data.Length - 2);
		}
		Load(string.IsNullOrEmpty(data) ? null : JsonMapper.ToObject(data));
	}

	string IPersistent.saveData
	{
		get { return GetSaveData(); }
	}
}

/// <summary>
/// Keeps the data of every PersistentBehaviour that uses the PlayerPrefs under its persistence key (for the
/// signed-in ranger unless it is global) when it is marked for save and when the game closes, hands each save
/// to onSave (the web service keeps the others), and encrypts and decrypts text.
/// </summary>
public class SaveDataFacade : MonoBehaviour
{
	public Action<IPersistent, string> onSave;
	private Dictionary<PersistentBehaviour, string> _loaded = new Dictionary<PersistentBehaviour, string>();
	private Dictionary<PersistentBehaviour, string> _blank = new Dictionary<PersistentBehaviour, string>();

	private static string Key(PersistentBehaviour persistent)
	{
		// Ranger id 7 and key "Avatar" give "7_Avatar". A global behaviour, or no ranger, uses the
		// bare key.
		return (persistent.isGlobal || Ranger.Instance == null ? "" : Ranger.Instance.id + "_") + persistent.persistenceKey;
	}

	private static string Store(PersistentBehaviour persistent, string key)
	{
		string data = ((IPersistent)persistent).saveData;
		// Null data are never written, so an earlier entry stays.
		if (persistent.doUsePlayerPrefs && data != null)
		{
			PlayerPrefs.SetString(key, data);
		}
		return data;
	}

	void Update()
	{
		// The keys are copied, because removing while enumerating throws. Destroyed behaviours
		// compare equal to null.
		foreach (PersistentBehaviour gone in new List<PersistentBehaviour>(_loaded.Keys))
		{
			if (gone == null)
			{
				_loaded.Remove(gone);
				_blank.Remove(gone);
			}
		}
		foreach (PersistentBehaviour persistent in FindObjectsOfType<PersistentBehaviour>())
		{
			string key = Key(persistent);
			string loadedKey = _loaded.GetValueOrDefault(persistent);
			// Loads only when the key has changed: a newly found behaviour or a different ranger.
			if (loadedKey != key && persistent.doUsePlayerPrefs)
			{
				if (loadedKey == null)
				{
					// The data held before any load are kept as the blank state, to restore for
					// the next ranger.
					_blank[persistent] = ((IPersistent)persistent).saveData;
				}
				else
				{
					// Another ranger: the last one's data are kept under their key, and this one's start blank.
					Store(persistent, loadedKey);
					persistent.FromString(_blank[persistent]);
				}
				_loaded[persistent] = key;
				// With no saved entry, the behaviour keeps its blank or current data.
				if (PlayerPrefs.HasKey(key))
				{
					persistent.FromString(PlayerPrefs.GetString(key));
				}
			}
			if (persistent.markedForSave)
			{
				// Cleared first, so each mark gives one save.
				persistent.markedForSave = false;
				string data = Store(persistent, key);
				if (onSave != null)
				{
					onSave(persistent, data);
				}
			}
		}
	}

	/// <summary>
	/// When the game closes, everything is kept.
	/// </summary>
	void OnDisable()
	{
		foreach (KeyValuePair<PersistentBehaviour, string> loaded in _loaded)
		{
			Store(loaded.Key, loaded.Value);
		}
	}

	public bool Encrypt(EncryptionType encryption, string text, string key, Action<string> onComplete, Encryption.ExecutionMode mode, string caller)
	{
		// onComplete runs a frame later, after true has been returned.
		StartCoroutine(Complete(Convert.ToBase64String(XOR(Encoding.UTF8.GetBytes(text), key)), onComplete));
		return true;
	}

	public bool Decrypt(EncryptionType encryption, string text, string key, Action<string> onComplete, Encryption.ExecutionMode mode, string caller)
	{
		byte[] bytes;
		try
		{
			// Only text that is not base64 is refused. A wrong key still gives some text.
			bytes = XOR(Convert.FromBase64String(text), key);
		}
		catch (FormatException)
		{
			Debug.LogError("SaveDataFacade: " + caller + " gave text that is not encrypted");
			return false;
		}
		StartCoroutine(Complete(Encoding.UTF8.GetString(bytes), onComplete));
		return true;
	}

	private static byte[] XOR(byte[] bytes, string key)
	{
		byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? "");
		// Works in place. An empty or null key leaves the bytes as they are. With key "ab", bytes
		// 0, 1 and 2 take 'a', 'b' and 'a', so the same key undoes it.
		for (int i = 0; keyBytes.Length > 0 && i < bytes.Length; i++)
		{
			bytes[i] ^= keyBytes[i % keyBytes.Length];
		}
		return bytes;
	}

	private IEnumerator Complete(string result, Action<string> onComplete)
	{
		yield return null;
		onComplete(result);
	}
}
