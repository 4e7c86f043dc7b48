/*
 * A popup layer that shows a localised message with either one middle button or a left and right
 * pair. It is configured from a "popupLayer" JSON object on the activated location or, failing
 * that, on the link. Awake publishes the static Instance and, only in play mode, hooks activation
 * and refresh and creates the three Button records; OnRefresh binds each record to its frame and
 * that frame's "Label" child. On activation the "layout" number picks the arrangement, and the
 * "buttons" object gives each button a text id and an optional link. OnGUI keeps the buttons'
 * visibility in step with the panel, and a button without a link closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using LitJson;

// ------------------------------------------------------------------------------------------
/**
 * PopupLayer.cs
	Display popups which can be customised for message and buttons
 */
// ------------------------------------------------------------------------------------------
[ExecuteInEditMode]
public class PopupLayer : ScreenBase
{
	/// <summary>
	/// Binds a button frame, its label and the link it follows; a null link makes the button close
	/// the popup.
	/// </summary>
	public class Button
	{
		public GUIEd_Object button;
		public GUIEd_Object label;
		
		public string link = String.Empty;
	}

	public enum ButtonLayout
	{
		One = 0,
		Two,
		None
	}

	/// <summary>
	/// The values double as indices into the buttons array, and Count gives its length of three.
	/// </summary>
	public enum Buttons
	{
		Left = 0,
		Right,
		Middle,
		
		Count
	}
	#region Constants
	private const string KEY_BUTTON_LABEL   = "Label";
	private const string LOCAL_KEY_PREFIX	= "Popup/";
	#endregion Constants
	
	#region Fields
	//text
	public GUIEd_Object contentText;
	
	//buttons - image frames
	public GUIEd_Object left;
	public GUIEd_Object right;
	public GUIEd_Object middle;
	
	//Popup graphics
	public GUIEd_Object panel;
	public GUIEd_Object background;
	
	//data
	public TextAsset flow;
	[HideInInspector]
	public ButtonLayout buttonLayout;
	
	//instance
	public static PopupLayer Instance;
	
	/// <summary>
	/// Created only in play mode by Setup; labels and frames are filled in later by OnRefresh.
	/// </summary>
	private Button[] buttons;

	/// <summary>
	/// The panel visibility last seen by OnGUI, used to detect a change.
	/// </summary>
	private bool _currentVisability = false;
	private bool _markedForSave     = false;

	public bool showDebugLinks      = true;
	#endregion Fields
	
	#region Implementation
	
	// Screen
	
	private void Awake()
	{
		Instance = this;

		// ExecuteInEditMode also runs Awake in the editor; this guard limits callback wiring and
		// Setup to play mode.
		if (Application.isPlaying)
		{
			screen.onLayerActivated = OnLayerActivated;
			screen.onRefresh = OnRefresh;

			Setup();
		}
	}
	
	private void Setup()
	{
		Debug.Log("Popup Layer Setup");
		buttons = new Button[(int)Buttons.Count];
		
		buttons[(int)Buttons.Left] = new Button();
		buttons[(int)Buttons.Right] = new Button();
		buttons[(int)Buttons.Middle] = new Button();
		
		HideAllButtons();
	}
	
	private void OnRefresh()
	{
		// Labels are found by the child name "Label"; SetButtonInfo writes text into these, so a
		// refresh must run before button text can be applied.
		buttons[(int)Buttons.Left].label = left.GetGUIObject(KEY_BUTTON_LABEL);
		buttons[(int)Buttons.Left].button = left;
		
		buttons[(int)Buttons.Right].label = right.GetGUIObject(KEY_BUTTON_LABEL);
		buttons[(int)Buttons.Right].button = right;
		
		buttons[(int)Buttons.Middle].label = middle.GetGUIObject(KEY_BUTTON_LABEL);
		buttons[(int)Buttons.Middle].button = middle;
		
		HideAllButtons();
	}
	
	public void RefreshButtonLayout()
	{
		// Button visibility follows the panel. The state-change callbacks are then cleared, and
		// only the buttons in the active layout are reset; None resets none.
		SetButtonLayout(panel.isVisible);
		
		left.input.onStateChange = null;
		right.input.onStateChange = null;
		middle.input.onStateChange = null;
		
		switch (buttonLayout)
		{
		case ButtonLayout.One:
			middle.input.ResetState();
			break;
		case ButtonLayout.Two:
			left.input.ResetState();
			right.input.ResetState();
			break;
		}
	}
	
	private void SetButtonLayout(bool status)
	{
		HideAllButtons();
		
		switch (buttonLayout)
		{
		case ButtonLayout.One:
			// ButtonLayout.None matches no case, so every button stays hidden.
			middle.visible = status;
			break;
		case ButtonLayout.Two:
			left.visible = status;
			right.visible = status;
			break;
		}
	}
	
	public void ShowPopup(string localPath)
	{
		setLocalTextOnObject(contentText, localPath);
		background.visible = true;
		
		panel.visible = true;
		
		// Shows the buttons at once instead of waiting for OnGUI to notice the panel change.
		SetButtonLayout(true);
	}
	
	public void HidePopup()
	{
		HideAllButtons();
		
		panel.isVisible = false;
		background.isVisible = false;
	}

	public bool IsPopupVisible
	{
		get
		{
			// Null-safe: the popup counts as visible if either the panel or the background is
			// showing.
			return (panel != null && panel.isVisible) || (background != null && background.isVisible);
		}
	}
	
	public void HideAllButtons()
	{
		left.visible = false;
		right.visible = false;
		middle.visible = false;
	}
	
	private void ParseLayout(LitJson.JsonData popupData)
	{
		LitJson.JsonData layout = popupData.TryGet("layout");
		if(null != layout)
		{
			// A layout of 1 gives one button, 2 gives two, and any other number, such as 0 or 3,
			// gives none.
			switch ((int)layout)
			{
			case 1:		buttonLayout = ButtonLayout.One;	break;
			case 2:		buttonLayout = ButtonLayout.Two;	break;
			default:	buttonLayout = ButtonLayout.None;	break;
			}
			
			RefreshButtonLayout();
		}
	}
	
	private void ParseButtons(LitJson.JsonData popupData)
	{
		LitJson.JsonData buttonData = popupData.TryGet("buttons");
		if(null != buttonData)
		{
			// Keys are the lowercased enum names "left", "right" and "middle"; a missing key
			// leaves that button's previous link and label unchanged.
			SetButtonInfo(buttonData, Buttons.Left.ToString().ToLower(),	(int)Buttons.Left);
			SetButtonInfo(buttonData, Buttons.Right.ToString().ToLower(),	(int)Buttons.Right);
			SetButtonInfo(buttonData, Buttons.Middle.ToString().ToLower(),(int)Buttons.Middle);
		}
		else{
			Debug.Log("No Button Info");
		}
	}
	
	private void SetButtonInfo(LitJson.JsonData buttonData, string type, int buttonIndex)
	{
		LitJson.JsonData buttonInfo = buttonData.TryGet(type);
		if (null != buttonInfo)
		{
			LitJson.JsonData linkPath = buttonInfo.TryGet("link");
			LitJson.JsonData localPath = buttonInfo.TryGet("textid");

			// A text id is required. Without it the button keeps its old link and text, while a
			// missing link becomes null, which closes the popup.
			if (null == localPath)
			{
				Debug.LogError("Button " + type + " has missing info");
				return;
			}

			Button button = buttons[buttonIndex];
			button.link = (null != linkPath) ? (string)linkPath : null;
			// A textid of "Ok" gives the localisation key "Popup/Ok".
			setLocalTextOnObject(button.label, LOCAL_KEY_PREFIX + (string)localPath);
		}
	}

	
	private void OnLayerActivated(LitJson.JsonData locationData, string link, LitJson.JsonData linkData)
	{
		// Location data takes priority over link data; when neither has a popupLayer entry, the
		// previous layout and buttons stay in place.
		LitJson.JsonData popupData = locationData.TryGet("popupLayer");

		if (null == popupData) {
			popupData = linkData.TryGet("popupLayer");
		} 

		if (null == popupData) {
			return;
		}
			ParseLayout(popupData);
			ParseButtons(popupData);
	}
	
	private void OnButton(int buttonIndex)
	{
		// A button without a link closes the popup; one with a link follows it through the flow
		// facade without hiding the popup.
		if(buttons[buttonIndex].link == null)
		{	
			HidePopup();
		}
		else
		{
			Facades<FlowFacade>.Instance.FollowLink(buttons[buttonIndex].link);
		}
	}
	
	private void OnButtonLeft()
	{
		OnButton((int)Buttons.Left);
	}
	
	private void OnButtonRight()
	{
		OnButton((int)Buttons.Right);
	}
	
	public void OnButtonMiddle()
	{
		OnButton((int)Buttons.Middle);
	}
	
	public void OnGUI()
	{
		// Runs on each GUI event, in the editor too, so a change to panel visibility from any
		// source shows or hides the layout's buttons to match.
		if (_currentVisability != panel.isVisible)
		{
			_currentVisability = panel.isVisible;
			SetButtonLayout(_currentVisability);
		}
	}
	#endregion Implementation
}
