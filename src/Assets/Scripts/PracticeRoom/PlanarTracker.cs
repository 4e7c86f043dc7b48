using System;
using UnityEngine;

public enum WheelMovementState
{
	LOCKED,
	FREE_MOVING,
	A_TO_B
}

/// <summary>
/// Follows the pointer dragged across an area of the screen: from a press inside it (or from anywhere when no
/// press is required) until the release, giving how far it has moved.
/// </summary>
public class PlanarTracker
{
	public bool doRequireMouseDown;
	public Action onInputEndedCallback;
	public Vector3 currentDiff;
	private Vector3 _start;
	private bool _tracking;

	public bool isTracking()
	{
		return _tracking;
	}

	public void update(Rect area)
	{
		if (!_tracking && (doRequireMouseDown ? Input.GetMouseButtonDown(0) : Input.GetMouseButton(0)) && area.Contains(Input.mousePosition))
		{
			_tracking = true;
			_start = Input.mousePosition;
		}
		if (!_tracking)
		{
			return;
		}
		currentDiff = Input.mousePosition - _start;
		if (!Input.GetMouseButton(0))
		{
			_tracking = false;
			if (onInputEndedCallback != null)
			{
				onInputEndedCallback();
			}
		}
	}
}
