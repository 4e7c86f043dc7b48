using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void eventCallback(GUIEd_Object target);

/// <summary>
/// A message that a button sends by name to a receiver when it is released, with no argument, a string or an int.
/// </summary>
[Serializable]
public class ReceiverItem
{
	public enum ArgType
	{
		None,
		String,
		Int
	}

	public GameObject receiver;
	public string action;
	public ArgType altArgType;
	public string stringArg;
	public int intArg;

	/// <summary>
	/// Does nothing with no receiver or an empty action. Otherwise the message is sent with the
	/// argument chosen by altArgType.
	/// </summary>
	public void Send()
	{
		if (receiver != null && !string.IsNullOrEmpty(action))
		{
			if (altArgType == ArgType.String) receiver.SendMessage(action, stringArg);
			else if (altArgType == ArgType.Int) receiver.SendMessage(action, intArg);
			else receiver.SendMessage(action);
		}
	}
}

[Serializable]
public class GUIEd_Signals
{
	public List<ReceiverItem> receivers = new List<ReceiverItem>();
}

/// <summary>
/// Makes a GUI object a button (or, with keyboardInput, a text input): its press and release callbacks run,
/// and its press and release send their receivers' messages. Its look can be set apart from its state (a tutorial flashes it).
/// </summary>
public class GUIEd_Input : MonoBehaviour
{
	public enum ButtonState
	{
		Leave,
		Over,
		Down
	}

	public GUIEd_Signals onPressSignals = new GUIEd_Signals();
	public GUIEd_Signals onReleaseSignals = new GUIEd_Signals();
	public bool keyboardInput;
	public string _pKeyboardText = string.Empty;
	public Action<ButtonState> onStateChange;
	private List<eventCallback> _onPressed = new List<eventCallback>();
	private List<eventCallback> _onReleased = new List<eventCallback>();

	public ButtonState state { get; private set; }

	/// <summary>
	/// Changed on its own by SetAppearanceState, so a button can look pressed while its state stays
	/// unchanged.
	/// </summary>
	public ButtonState appearance { get; private set; }

	public GUIEd_Object guiObject
	{
		get { return GetComponent<GUIEd_Object>(); }
	}

	public void AddOnPressedCallback(eventCallback callback)
	{
		_onPressed.Add(callback);
	}

	public void AddOnReleasedCallback(eventCallback callback)
	{
		_onReleased.Add(callback);
	}

	public void RemoveOnReleasedCallback(eventCallback callback)
	{
		_onReleased.Remove(callback);
	}

	/// <summary>
	/// onStateChange runs first, then onDone, both synchronously.
	/// </summary>
	public void SetAppearanceState(ButtonState newState, Action onDone)
	{
		appearance = newState;
		if (onStateChange != null)
		{
			onStateChange(newState);
		}
		if (onDone != null)
		{
			onDone();
		}
	}

	public void ResetState()
	{
		// After a release the button returns to Over, not Leave.
		SetState(ButtonState.Over);
	}

	public void ResetStateLeave()
	{
		SetState(ButtonState.Leave);
	}

	void SetState(ButtonState newState)
	{
		state = newState;
		SetAppearanceState(newState, null);
	}

	internal void Press()
	{
		SetState(ButtonState.Down);
		// The owning screen is told before any callback or signal runs.
		ScreenBase screenScript = guiObject.screen == null ? null : guiObject.screen.GetComponent<ScreenBase>();
		if (screenScript != null)
		{
			screenScript.ButtonPressed(guiObject);
		}
		// Iterating over copies lets callbacks add or remove callbacks safely. Such changes take
		// effect on the next press.
		foreach (eventCallback callback in _onPressed.ToArray())
		{
			callback(guiObject);
		}
		foreach (ReceiverItem item in onPressSignals.receivers.ToArray())
		{
			item.Send();
		}
	}

	internal void Release()
	{
		ResetState();
		foreach (eventCallback callback in _onReleased.ToArray())
		{
			callback(guiObject);
		}
		foreach (ReceiverItem item in onReleaseSignals.receivers.ToArray())
		{
			item.Send();
		}
	}

	internal void Type(string characters)
	{
		foreach (char c in characters)
		{
			// A backspace removes the last character and leaves empty text as it is. Other
			// characters below space are dropped.
			if (c == '\b') _pKeyboardText = _pKeyboardText.Length > 0 ? _pKeyboardText.Substring(0, _pKeyboardText.Length - 1) : _pKeyboardText;
			else if (c >= ' ') _pKeyboardText += c;
		}
	}

	/// <summary>
	/// Clicks the button as the pointer would: pressed (unless skipped), then released (unless skipped).
	/// </summary>
	public void SimulateClick(bool skipPress, bool skipRelease, bool skipSound)
	{
		// Skipping both the press and the release does nothing.
		if (!skipPress) Press();
		if (!skipRelease) Release();
	}
}
