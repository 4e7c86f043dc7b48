using UnityEngine;
using LitJson;
using Highwire.Ed.Json;
using Highwire.FlowUtil;
using YOWAPP_Mobile;
using YOWAPP_AssetLoaders;


public class GUIYowieLayer : ScreenBase {
	
	public GUIEd_Object _messageGui;
	
	public GUIEd_Object _messageTextGui;
	
	public GUIEd_Object _messageButtonGui;
	
	private System.Action _onMessageButtonClicked;
	
	
	#region Interface
	
	public bool pIsMessageShown{
		get{
			return _messageGui != null && _messageGui.visible;
		}
	}
	
	#endregion
	
    // Using Unity's ray casting and ed's GUI, causes the collision boxes to be always disabled during quiz.
    // Must make sure buttons are controlled by quizscreen and not guiyowiescreen.
	private void Awake() {
		
		// Check screen input setup and assign callback to the screen
		if(screen != null)
		{
			screen.selfControlled = true;
			screen.onScreenActivated = this._OnScreenActivated;
			screen.onScreenDeactivated = this._OnScreenDeactivated;
			screen.onRefresh = this._OnScreenRefresh;
		}
		
	}

    private void Start() {
        // Assign screen layer if not already assigned
        if (GUIYowie.Instance != null) {
            GUIYowie.Instance.ScreenLayer = this;
        }
    }

	public void Activate(){
		if(screen != null){
			screen.Activate();
		}
	}
	
	public void Deactivate(){
		if(screen != null){
			screen.Deactivate();
		}
	}
	
	#region Functions

	/// <summary>
	/// Replaces any pending callback, and resets the button's input state so it starts fresh each
	/// time the message appears.
	/// </summary>
	public void ShowMessage(string message, bool isShowButton, System.Action onButtonClicked){
		if(_messageTextGui != null){
			_messageTextGui.textid = message;
		}
		if(_messageGui != null){
			_messageGui.visible = true;
		}
		if(_messageButtonGui != null){
			_messageButtonGui.visible = isShowButton;
			if(_messageButtonGui.input != null){
				_messageButtonGui.input.ResetStateLeave();
			}
		}
		_onMessageButtonClicked = onButtonClicked;		
	}
	
	public void HideMessage(){
		if(_messageGui != null){
			_messageGui.visible = false;
		}
	}
	
	/// <summary>
	/// A set callback runs once and is then cleared, and the message is not hidden in that case.
	/// Only a click with no callback hides the message.
	/// </summary>
	public void OnMessageButtonClicked(){
		if(_onMessageButtonClicked != null){
			_onMessageButtonClicked.Invoke();
			_onMessageButtonClicked = null;
		}
		else{
			HideMessage();
		}
	}
	
	#endregion
	
	#region Handle Screen Callbacks
	
	// Callback: when screen is activated
	void _OnScreenActivated(LitJson.JsonData locationData, string link, LitJson.JsonData linkData)
	{
		
	}
										  
	// Callback: when screen is deactivated
	void _OnScreenDeactivated()
	{
		
	}

	// Callback: when screen is refreshed
	void _OnScreenRefresh()
	{

	}
	
	#endregion
}
