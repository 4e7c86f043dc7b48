/*
 * A static text screen that fills its content, title and back button from localisation keys built
 * from the flow's current location, and lets the content be stepped up or down. Awake hooks
 * activation and records the scrollable object's starting position; OnDisable restores that
 * position, so each visit starts from the same place. ContentScroll moves the content by
 * autoScrollRate per call through SetScroll, and onBackPressed follows the "Back" link.
 */
using LitJson;
using UnityEngine;

// ------------------------------------------------------------------------------------------
/**
 * NewsScreen.cs
	Simple screen - allows 'back' functionality
 */
// ------------------------------------------------------------------------------------------
public class NewsScreen : ScreenBase
{
	public GUIEd_Object StaticContent;
	public GUIEd_Object StaticTitle;
	public GUIEd_Object StaticButton;

	public GUIEd_Object draggableWindow;

	public ScrollableGUIObject scrollableGUIObjectRef;
	private Vector3 _baseScrollableGUIObjPos;

	public float autoScrollRate = 1.0f;
	#region Constants

	private const string SCROLL_UP              = "Up";
	private const string SCROLL_DOWN            = "Down";

	#endregion Constants
	
	// ------------------------------------------
	// At scene start
	private void Awake()
	{			
		screen.onScreenActivated = this.OnScreenActivated;
		// This is captured before any scrolling happens, so it is the position OnDisable always
		// returns to.
		_baseScrollableGUIObjPos = scrollableGUIObjectRef.transform.position;
	}

	private void ContentScroll( string direction )
	{
		Debug.Log("SCROLL CONTENT " + direction );
		if( scrollableGUIObjectRef != null )
		{
			Vector3 newPos = scrollableGUIObjectRef.transform.position;
			Debug.Log("SCROLL CONTENT start " + newPos.y );
			Debug.Log("SCROLL CONTENT " + newPos.ToString() );
			// Any direction other than "Up" scrolls down; with a rate of 1.0, a y of 5 becomes 4.
			if( direction == SCROLL_UP )
			{
				newPos.y = newPos.y + autoScrollRate;
			}
			else
			{
				newPos.y = newPos.y - autoScrollRate;
			}
			Debug.Log("SCROLL CONTENT end " + newPos.y );
			scrollableGUIObjectRef.SetScroll(newPos);
		}
	}

	void OnDisable()
	{
		scrollableGUIObjectRef.SetScroll( _baseScrollableGUIObjPos );
	}

    private void OnScreenActivated(LitJson.JsonData locationData, string link, LitJson.JsonData linkData)
    {
		// Each key is the current location followed by a fixed suffix, so every location supplies
		// its own three texts.
		setLocalTextOnObject(StaticContent, Facades<FlowFacade>.Instance.CurrentLocation + "/ContentText");
		setLocalTextOnObject(StaticTitle, Facades<FlowFacade>.Instance.CurrentLocation + "/Title");
		setLocalTextOnObject(StaticButton, Facades<FlowFacade>.Instance.CurrentLocation + "/buttonBack");

	}
	
	private void onBackPressed()
	{
		Debug.Log("FLOW CurrentLocation=" + Facades<FlowFacade>.Instance.CurrentLocation);
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}
}
