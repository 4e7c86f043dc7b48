/*
 * A single pager LED with hidden, off and on states, each shown by toggling two GUI objects.
 * Setting pState redraws at once, and Start draws the initial Hidden state, in which both objects
 * are hidden.
 */
using UnityEngine;

// ------------------------------------------------------------------------------------------
/**
 * PaginationLed.cs
	Component for the individual LEDs on the bottom pager.
 */
// ------------------------------------------------------------------------------------------
public class PaginationLed : MonoBehaviour
{
	public GUIEd_Object  onGui;
	public GUIEd_Object  offGui;
	private State _state = State.Hidden;
	
	public enum State
	{
		Hidden	= -1,
		Off		= 0,
		On		= 1,
	}
	
	public State pState
	{
		get { return _state; }
		set
		{
			_state = value;
			_RefreshGui();
		}
	}
	
	void Start()
	{
		_RefreshGui();
	}
	
	/// <summary>
	/// Hidden (-1) matches neither comparison, so both objects are hidden; On and Off each show
	/// only their own object.
	/// </summary>
	void _RefreshGui()
	{
		if (onGui != null)
		{
			onGui.visible = (_state == State.On);
		}
		if (offGui != null)
		{
			offGui.visible = (_state == State.Off);
		}
	}
}
