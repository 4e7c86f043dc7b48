/*
 * Shows a scrollable text page whose title, body and back-button text come from localisation keys
 * under the current flow location. On activation while _setup is true it sizes the text relative
 * to a 600-pixel reference height, fills in the strings, hides the body and sets _layout to 2.
 * Update then, on each of the next two frames, sizes the scroll frame to the text's bottom line
 * and shows the text. ContentScroll flings the content, and OnDisable restores the stored scroll
 * position, which each activation resets to zero.
 */
using UnityEngine;
using LitJson;

public class StaticScreen : ScreenBase
{
	public GUIEd_Object StaticContent;
	public GUIEd_Object StaticTitle;
	public GUIEd_Object StaticButton;
	public GUIEd_Object draggableWindow;
	public ScrollableGUIObject scrollableGUIObjectRef;
	
	/// <summary>
	/// Frames of layout still to run in Update, counting down to 0.
	/// </summary>
	private int _layout = 0;

	private const string SCROLL_UP		= "Up";
	private const string SCROLL_DOWN 	= "Down";
	
	/// <summary>
	/// Velocity used by ContentScroll; "Up" uses it as given and any other direction uses its
	/// negation.
	/// </summary>
	public float autoScrollRate = -10f;

	private Vector3	_baseScrollableGUIObjPos;
	
	private GUIEd_Object scrollableContentFrame;
	
	private bool _setup = true;

	void Awake ()
	{
		screen.onScreenActivated = this.OnScreenActivated;
		
		// Read in Awake, so scrollableGUIObjectRef must be assigned before the object wakes.
		_baseScrollableGUIObjPos = scrollableGUIObjectRef.transform.position;

		scrollableContentFrame = scrollableGUIObjectRef.gameObject.GetComponent<GUIEd_Object>();
		
		_setup = true;
	}
	
	void Update()
	{
		if (_layout > 0)
		{
			var height =  StaticContent.textData.bottomLine;
			Debug.Log("<color=cyan>StaticScreen: height = ["+height+"]</color>");
		    StaticContent.visible = true;

		    scrollableContentFrame.heightunit = MeasurementUnit.Pixels;
			scrollableContentFrame.height = height;
		    scrollableContentFrame.Refresh(true); 
			_layout--;
		}
	}

	void ContentScroll(string direction)
	{
		if (scrollableGUIObjectRef != null)
		{
			var ptScroll = Vector2.zero;
			if (direction == SCROLL_UP)
			{
				ptScroll.y = autoScrollRate;
			}
			else
			{
				ptScroll.y = -autoScrollRate;
			}

			scrollableGUIObjectRef.ScrollWithVelocity(ptScroll);
		}
	}
	
	void OnDisable()
	{
		scrollableGUIObjectRef.SetScroll(_baseScrollableGUIObjPos);
	}
	
	void OnScreenActivated( JsonData locationData, string link, JsonData linkData)
	{
		if (_setup)
		{
			// Example: a 1200-pixel-high screen gives a text height of 24 × 2 = 48.
			StaticContent.height = 24f * (Screen.height / 600f);
			StaticContent.textscale = 0.009f;
			StaticContent.PollTextProperties();
			var lineheight = StaticContent.textData._pLineHeight;
			
			var sBodyText = Facades<LocalisationFacade>.Instance.GetString(Facades<FlowFacade>.Instance.CurrentLocation + "/ContentText");
			ScreenBase.setTextOnObject(StaticContent, sBodyText);
			ScreenBase.setLocalTextOnObject(StaticTitle, Facades<FlowFacade>.Instance.CurrentLocation + "/Title");
			ScreenBase.setLocalTextOnObject(StaticButton, Facades<FlowFacade>.Instance.CurrentLocation + "/buttonBack");
			
			StaticContent.Refresh(true);
			// Kept hidden until Update has sized the frame to the text, so the text is not seen at
			// the wrong size.
			StaticContent.visible = false;
			
			_layout = 2;
		}
		
		_baseScrollableGUIObjPos = Vector3.zero;
		
		scrollableGUIObjectRef.Reset();
	}

	void onBackPressed()
	{
		Debug.Log("FLOW CurrentLocation="+Facades<FlowFacade>.Instance.CurrentLocation);
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}
}
