/*
 * Pools inactive copies under their prefab's name. Awake clones copiesOfEach of every prefab under
 * this object. A copy is free while it is inactive: getObject activates one, and disposeOfObject
 * deactivates it again. Instance is the most recently awakened pool and is cleared on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a few inactive copies of each prefab, named as it is: getObject hands out a free one, disposeOfObject
/// takes it back.
/// </summary>
public class FruitFlingerObjectPool : MonoBehaviour
{
	public static FruitFlingerObjectPool Instance;

	public GameObject[] prefabs;
	public int copiesOfEach = 3;

	private List<GameObject> pool = new List<GameObject>();

	private void Awake()
	{
		Instance = this;
		foreach (GameObject prefab in prefabs)
		{
			for (int i = 0; i < copiesOfEach; i++)
			{
				GameObject copy = (GameObject)Instantiate(prefab);
				copy.name = prefab.name;
				copy.transform.parent = transform;
				copy.SetActive(false);
				pool.Add(copy);
			}
		}
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public bool hasAvalibleObject(string objectName)
	{
		return pool.Exists(o => !o.activeSelf && o.name == objectName);
	}

	public bool hasAvalibleObject(string[] objectNames)
	{
		return Array.Exists(objectNames, hasAvalibleObject);
	}

	public GameObject getObject(string objectName)
	{
		GameObject free = pool.Find(o => !o.activeSelf && o.name == objectName);
		if (free != null)
		{
			free.SetActive(true);
		}
		return free;
	}

	public GameObject getObject(string[] objectNames)
	{
		string[] available = Array.FindAll(objectNames, hasAvalibleObject);
		// Picks uniformly among the names that have a free copy. For {a,b,c} with only a and c
		// free, Random.Range(0,2) yields 0 or 1. Returns null if no name has a free copy.
		return available.Length == 0 ? null : getObject(available[UnityEngine.Random.Range(0, available.Length)]);
	}

	public void disposeOfObject(GameObject pooled)
	{
		pooled.SetActive(false);
	}
}
