using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

public enum MirevexEncryption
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

	public void FromString(string data)
	{
		Load(string.IsNullOrEmpty(data) ? null : JsonMapper.ToObject(data));
	}

	string IPersistent.saveData
	{
		get { return GetSaveData(); }
	}
}

/// <summary>
/// Keeps the data of every PersistentBehaviour that uses the PlayerPrefs under its persistence key (for the
/// signed-in ranger unless it is global), hands each save to onSave (the web service keeps the others), and
/// encrypts and decrypts text.
/// </summary>
public class SaveDataFacade : MonoBehaviour
{
	public Action<IPersistent, string> onSave;
	private HashSet<PersistentBehaviour> _loaded = new HashSet<PersistentBehaviour>();

	void Update()
	{
		foreach (PersistentBehaviour persistent in FindObjectsOfType<PersistentBehaviour>())
		{
			string key = (persistent.isGlobal || Ranger.Instance == null ? "" : Ranger.Instance.id + "_") + persistent.persistenceKey;
			if (_loaded.Add(persistent) && persistent.doUsePlayerPrefs && PlayerPrefs.HasKey(key))
			{
				persistent.FromString(PlayerPrefs.GetString(key));
			}
			if (persistent.markedForSave)
			{
				persistent.markedForSave = false;
				string data = ((IPersistent)persistent).saveData;
				if (persistent.doUsePlayerPrefs && data != null)
				{
					PlayerPrefs.SetString(key, data);
				}
				if (onSave != null)
				{
					onSave(persistent, data);
				}
			}
		}
	}

	public bool Encrypt(MirevexEncryption encryption, string text, string key, Action<string> onComplete, Encryption.ExecutionMode mode, string caller)
	{
		StartCoroutine(Complete(Convert.ToBase64String(XOR(Encoding.UTF8.GetBytes(text), key)), onComplete));
		return true;
	}

	public bool Decrypt(MirevexEncryption encryption, string text, string key, Action<string> onComplete, Encryption.ExecutionMode mode, string caller)
	{
		byte[] bytes;
		try
		{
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
