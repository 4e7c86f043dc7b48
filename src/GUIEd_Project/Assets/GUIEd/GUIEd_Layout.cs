using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The root of the GUI: its screens are its children. Each frame it finds the button under the pointer (the
/// nearest, then the smallest: a button lies on what it is drawn over),
/// presses and releases it as the pointer does, and gives typed characters to the focused text input.
/// </summary>
public class GUIEd_Layout : MonoBehaviour
{
	public GUIEd_Camera guiCamera;
	public List<TextAsset> fonts = new List<TextAsset>();
	private GUIEd_Input _pressed;
	private GUIEd_Input _focused;

	public void RefreshScreenArrays()
	{
		GUILayoutFacade facade = Facades<GUILayoutFacade>.Instance;
		foreach (Transform child in transform)
		{
			GUIEd_Screen screen = child.GetComponent<GUIEd_Screen>();
			if (screen != null && facade.GetScreen(screen.name) == null)
			{
				facade.AddScreen(screen);
			}
		}
		facade.PostInitialise();
	}

	void Update()
	{
		if (Facades<GUILayoutFacade>.Instance != null)
		{
			Facades<GUILayoutFacade>.Instance.Update();
		}
		Vector2 pointer = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		GUIEd_Input over = GetComponentsInChildren<GUIEd_Input>().Where(i => i.guiObject.isReallyInteractive && i.guiObject.screenBounds.Contains(pointer))
			.OrderByDescending(i => i.guiObject.zdepth).ThenBy(i => i.guiObject.screenBounds.width * i.guiObject.screenBounds.height).FirstOrDefault();
		if (Input.GetMouseButtonDown(0))
		{
			_pressed = over;
			_focused = over != null && over.keyboardInput ? over : null;
			if (over != null)
			{
				over.Press();
			}
		}
		else if (Input.GetMouseButtonUp(0) && _pressed != null)
		{
			GUIEd_Input pressed = _pressed;
			_pressed = null;
			if (pressed == over)
			{
				pressed.Release();
			}
			else
			{
				pressed.ResetStateLeave();
			}
		}
		if (_focused != null && Input.inputString.Length > 0)
		{
			_focused.Type(Input.inputString);
		}
	}
}

/// <summary>
/// The camera the GUI is drawn with: its size is the screen's.
/// </summary>
public class GUIEd_Camera : MonoBehaviour
{
	public float orthoScale = 1f;

	public float Width
	{
		get { return Screen.width; }
	}

	public float Height
	{
		get { return Screen.height; }
	}

	public void Refresh()
	{
	}

	/// <summary>
	/// Changes what the GUI shows; drawing the fade between is the renderer's, so the change is made at once.
	/// </summary>
	public void DoTransition(Action change, float time)
	{
		change();
	}
}
