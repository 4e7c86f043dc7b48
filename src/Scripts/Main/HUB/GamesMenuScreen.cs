/*
 * Shows the hub's games menu, enabling both game buttons on each activation and reading an
 * optional "offline" boolean from the location data. In offline mode the close button is hidden,
 * and MenuBar and ExternalMessageHandler, where present, are switched to offline behaviour. A game
 * press follows a flow link named after that game.
 */
using UnityEngine;
using Highwire.Ed.Json;
using LitJson;

public class GamesMenuScreen : ScreenBase {
	
	private const int SELROREL_RACER_BUTTON_INDEX = 1;
	private const int FRUIT_FLINGER_BUTTON_INDEX = 2;
	public GUIEd_Object[] gameButtons;
	public GUIEd_Object[] comingSoonNotice;
	public GUIEd_Object closeButton;
	
    private bool _offlineMode;
	
	void Start() {
		screen.onScreenActivated = OnScreenActivated;
	}
	
	void OnScreenActivated(JsonData locationData, string link, JsonData linkData) {
		
		setButton(SELROREL_RACER_BUTTON_INDEX, true);
		setButton(FRUIT_FLINGER_BUTTON_INDEX, true);

        // Offline mode state
        _offlineMode = false;
        // Missing location data or a missing "offline" key leaves offline mode off.
        if (locationData != null) {
        	var offlineData = locationData.TryGet("offline");
        	if (offlineData != null) {
                _offlineMode = (bool) offlineData;
            }
        }
        
        // Set close button visiblity
        if (closeButton != null) {
            closeButton.visible = !_offlineMode;
        }
		
        // If offline mode, notify our Menu Bar and External Message Handler
        if (_offlineMode) {
            if (MenuBar.Instance != null) {
                MenuBar.Instance.HideElementsForOfflineMode();
            }
            if (ExternalMessageHandler.Instance != null) {
                ExternalMessageHandler.Instance.SetOfflineMode();
            }
        }
		
	}
	
	#region local functions
	
	/// <summary>
	/// comingSoonNotice is indexed one below gameButtons, so button 1 pairs with notice 0 and
	/// button 2 with notice 1; enabling a button hides its notice.
	/// </summary>
	void setButton( int buttonIndex, bool doEnable ){
		
		gameButtons[buttonIndex].isVisible = doEnable;
		comingSoonNotice[buttonIndex-1].isVisible = !doEnable;
		
	}
	
	void onGamePressed( string game ) {
		Debug.Log("FLOW: " + game);
        if (FlowFacade.Instance != null) {
            FlowFacade.Instance.FollowLink(game);
        }
	}
	void onClosePressed() {
		FlowFacade.Instance.FollowLink("Back");
	}
	#endregion
}
