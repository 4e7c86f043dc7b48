/*
 * Shows exactly one of a configured set of game objects by deactivating all of them and then
 * activating the chosen index, either given or random.
 */
using System;
using UnityEngine;

// ------------------------------------------------------------------------------------------
/**
 * ObjectRadioSelector.cs
	Select one of the supplied objects to display from script
 */
// ------------------------------------------------------------------------------------------
public class ObjectRadioSelector : MonoBehaviour
{
	public GameObject[] _objects;
	private int _selected;

	public void SelectRandom()
	{
		// The integer overload of Range excludes its maximum, so the index falls in 0 to Length -
		// 1.
		Select(UnityEngine.Random.Range(0, _objects.Length));
	}
	
	public void Select(int i)
	{
		_selected = i;
		
		foreach (GameObject o in _objects)
		{
			o.SetActive(false);
		}
		
		// i must lie within the array; an out-of-range index throws here, after every object has
		// already been deactivated.
		_objects[_selected].SetActive(true);
	}
}
