using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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
/// Keeps the data of every PersistentBehaviour under its persistence key (for the signed-in ranger unless it is
/// global), in the PlayerPrefs or else in a file of its own, hands each save to onSave, and encrypts and decrypts text.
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
			string file = Path.Combine(Application.persistentDataPath, key + ".json");
			if (_loaded.Add(persistent))
			{
				if (persistent.doUsePlayerPrefs ? PlayerPrefs.HasKey(key) : File.Exists(file))
				{
					persistent.FromString(persistent.doUsePlayerPrefs ? PlayerPrefs.GetString(key) : File.ReadAllText(file));
				}
			}
			if (persistent.markedForSave)
			{
				persistent.markedForSave = false;
				string data = ((IPersistent)persistent).saveData;
				if (data != null && persistent.doUsePlayerPrefs)
				{
					PlayerPrefs.SetString(key, data);
				}
				else if (data != null)
				{
					Directory.CreateDirectory(Application.persistentDataPath);
					File.WriteAllText(file, data);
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
