using UnityEngine;

/// <summary>
/// Tracks the pointer dragged across its GUI object, from a press inside it until the release.
/// </summary>
public class GUIEd_DragArea : MonoBehaviour
{
	public bool tracking;
	public Vector3 dragDelta;
	private Vector3 _lastPointer;

	void Update()
	{
		dragDelta = Vector3.zero;
		GUIEd_Object area = GetComponent<GUIEd_Object>();
		if (Input.GetMouseButtonDown(0) && area != null && area.isActuallyActive
			&& area.screenBounds.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
		{
			tracking = true;
		}
		else if (!Input.GetMouseButton(0))
		{
			tracking = false;
		}
		else if (tracking)
		{
			dragDelta = Input.mousePosition - _lastPointer;
		}
		_lastPointer = Input.mousePosition;
	}

	public void stopTracking()
	{
		tracking = false;
	}
}

/// <summary>
/// Content that scrolls: dragged in its drag area (along each way it is bigger than the area), flung with a
/// velocity that dies away, or set.
/// </summary>
public class ScrollableGUIObject : MonoBehaviour
{
	private const float DAMPING = 0.9f;

	public GUIEd_DragArea _dragArea;
	private Vector3 _startPosition;
	private Vector3 _velocity;

	void Awake()
	{
		_startPosition = transform.localPosition;
	}

	void Update()
	{
		if (_dragArea != null && _dragArea.tracking)
		{
			Rect content = GetComponent<GUIEd_Object>().screenBounds, window = _dragArea.GetComponent<GUIEd_Object>().screenBounds;
			_velocity = Vector3.zero;
			transform.localPosition += new Vector3(content.width > window.width ? _dragArea.dragDelta.x : 0f, content.height > window.height ? _dragArea.dragDelta.y : 0f);
		}
		transform.localPosition += _velocity;
		_velocity *= DAMPING;
	}

	public void ScrollWithVelocity(Vector2 velocity)
	{
		_velocity = velocity;
	}

	public void SetScroll(Vector3 position)
	{
		_velocity = Vector3.zero;
		transform.position = position;
	}

	public void Reset()
	{
		_velocity = Vector3.zero;
		transform.localPosition = _startPosition;
	}
}
