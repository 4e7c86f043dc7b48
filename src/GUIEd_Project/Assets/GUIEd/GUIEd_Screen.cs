using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// A screen of the GUI layout, opened by the flow location that names it, with the layers it names.
/// </summary>
public class GUIEd_Screen : MonoBehaviour
{
	public Action<JsonData, string, JsonData> onScreenActivated;
	public Action<JsonData, string, JsonData> onLayerActivated;
	public Action onRefresh;
	public Action onScreenDeactivated;

	public bool solo, overlay, modal, selfControlled;
	public List<string> layerNames = new List<string>();
	public List<GUIEd_Screen> layers;
	public bool isInteractive = true;

	public bool isActive
	{
		get { return gameObject.activeSelf; }
	}

	public void Activate()
	{
		gameObject.SetActive(true);
		Refresh();
	}

	public void Deactivate()
	{
		bool wasActive = isActive;
		gameObject.SetActive(false);
		if (wasActive && onScreenDeactivated != null)
		{
			onScreenDeactivated();
		}
	}

	public void Refresh()
	{
		ForAllGUIObjects(o => { o.Refresh(); return true; }, true);
		if (onRefresh != null)
		{
			onRefresh();
		}
	}

	public void RemoveFromLayout()
	{
		if (Facades<GUILayoutFacade>.Instance != null)
		{
			Facades<GUILayoutFacade>.Instance.RemoveScreen(this);
		}
	}

	public GUIEd_Object FindGUIObject(string objectName, bool includeInactive)
	{
		return GetComponentsInChildren<GUIEd_Object>(includeInactive).FirstOrDefault(o => o.name == objectName);
	}

	/// <summary>
	/// Calls action on each GUI object of the screen until it returns false.
	/// </summary>
	public void ForAllGUIObjects(Func<GUIEd_Object, bool> action, bool includeInactive)
	{
		foreach (GUIEd_Object obj in GetComponentsInChildren<GUIEd_Object>(includeInactive))
		{
			if (!action(obj))
			{
				return;
			}
		}
	}
}
