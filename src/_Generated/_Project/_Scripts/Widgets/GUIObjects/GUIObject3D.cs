/*
 * Aligns a separate 3D camera and rig with a GUI object on the same GameObject. Refresh scales the
 * rig so that worldRect's height matches the GUI object's share of the screen height. It gives the
 * object a width-locked percentage layout with the rect's aspect, then moves the camera so the
 * rect lines up with the object's world-space area. Rig and camera are shown only while the object
 * is active and visible. In the editor, selection also draws the rect as gizmo lines.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIObject3D : MonoBehaviour
{
	public GUIEd_Camera	camera3D;
	public Transform	rig;
	public Rect worldRect = new Rect(0f,0f,0f,0f);
	
	private GUIEd_Object _guiObject;
	private Rect _worldRect;
	
	/// <summary>
	/// The rig and camera start hidden until a Refresh decides their visibility.
	/// </summary>
	void Awake()
	{
		if(rig != null)
			rig.gameObject.SetActive(false);
		
		if(camera3D != null)
		{
			camera3D.enabled = false;
		}
	}
	
	void Start()
	{

	}
	
	//*
	//* PRIVATE
	//*/
	private void JoinGUIObject()
	{
		_guiObject = gameObject.GetComponent<GUIEd_Object>();
		if(_guiObject == null)
		{
			UnityEngine.Debug.LogWarning("GUIObject3D should be parented to a gui object");
			return;
		}
	}
	
	//*
	//* PUBLIC
	//*/
	
	public void Refresh()
	{
		if(camera3D == null || rig == null)
		{
			return;
		}
		
		
		var layout = Facades<GUILayoutFacade>.Instance;
		if(layout == null)
		{
			return;
		}
		
		JoinGUIObject();
		if(_guiObject == null)
		{
			return;
		}
		
		
		// copy
		_worldRect = worldRect;
		
		// normalize units with screen height and element scale
		float scalar = _guiObject.height * 0.01f * layout.ScreenHeight / _worldRect.height;
		rig.transform.localScale = new Vector3(scalar, scalar, 1);
		_worldRect.x		*= scalar;
		_worldRect.y		*= scalar;
		_worldRect.width	*= scalar;
		_worldRect.height	*= scalar;

		_guiObject.lockaspect = GUIAnchor.LockAspect.Width;
		// The width becomes the rect's aspect ratio; for example, a 4 by 2 rect gives a width of
		// 2.
		_guiObject.width	= _worldRect.width / _worldRect.height;
		_guiObject.xoffsetunit = MeasurementUnit.Percent;
		_guiObject.yoffsetunit = MeasurementUnit.Percent;
		_guiObject.widthunit = MeasurementUnit.Percent;
		_guiObject.heightunit = MeasurementUnit.Percent;
		_guiObject.PollAnchor();
		_guiObject.PollBounds();
		
		camera3D.Refresh();
		
		var	area	= _guiObject.GetWorldSpaceRect();
		
		float x		= area.x * camera3D.orthoScale + _worldRect.x + _worldRect.width;
		float y		= _worldRect.height - area.y * camera3D.orthoScale + _worldRect.y;
		
		var position	= camera3D.transform.position;
		position.x		= x;
		position.y		= y;
		
		camera3D.transform.position = position;

		// The rig and camera are both toggled from one flag, so they are always shown or hidden
		// together.
		bool visible = _guiObject.isActuallyActive && _guiObject.visible;
		rig.gameObject.SetActive(visible);
		camera3D.enabled = visible;
	}
	
	//*
	//* EDITOR MONOBEHAVIOUR FUNCTIONALITY
	//
	private void OnDrawGizmosSelected()
	{
		// Outside play mode the link and layout are recomputed on every gizmo draw. In play mode
		// the rect drawn is whatever the last Refresh produced.
		if(Application.isPlaying == false)
		{
			if(_guiObject == null)
			{
				JoinGUIObject();
				if(_guiObject == null)
				{
					return;
				}
			}
			
			Refresh();	
		}
		
		if(_guiObject == null)
		{
			return;
		}
		
		var r = new Vector3(_worldRect.xMin, _worldRect.yMin,0f);
		var p = new Vector3(_worldRect.xMax, _worldRect.yMax,0f);
		var q = new Vector3(_worldRect.xMax, _worldRect.yMin,0f);
		var s = new Vector3(_worldRect.xMin, _worldRect.yMax,0f);
		
		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(r,q);
		Gizmos.DrawLine(q,p);
		Gizmos.DrawLine(p,s);
		Gizmos.DrawLine(s,r);

		_guiObject.OnDraw(_guiObject.GuiCamera, _guiObject.gizmoColor);
	}
}
