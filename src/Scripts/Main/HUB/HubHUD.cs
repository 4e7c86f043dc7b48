/*
 * Runs the hub's outdoor screen. Activation hides the pause pop-up, snaps to the free-roaming
 * camera when one exists, and starts exterior ambience and menu music. Area triggers report
 * through onPlayerEnteredArea, which detaches the roaming camera and follows a flow link. The
 * pause pop-up fills its texts from localised keys and offers either a global "Dev" link or
 * dismissal.
 */
using UnityEngine;
using System.Collections.Generic; // needed for the List<> type
using LitJson;
using Highwire.FlowSystem;
using Highwire.FlowUtil;
using YOWAPP_AvatarLoading;


public class HubHUD : ScreenBase
{

	public static HubHUD Instance;
	

	public GUIEd_Object popUpTitleText;
	public GUIEd_Object popUp;
	public GUIEd_Object popUpBodyText;
	public GUIEd_Object popUpChoice1Button;
	public GUIEd_Object popUpChoice1Text;
	public GUIEd_Object popUpChoice2Button;
	public GUIEd_Object popUpChoice2Text;
	
	private const string LEVEL_KEY = "Level";
	private const string SCORE_KEY = "Lives";
	private const string POP_BODY_PAUSE_KEY = "Paused";
	private const string POP_BUTTON_MENU_KEY = "PopUpMenuButton";
	private const string POP_BUTTON_CONTINUE_KEY = "Continue";
	private const string POP_TITLE_KEY = "PopUpTitle";
	/// <summary>
	/// This prefix is put in front of each pop-up key, so the body text looks up PREFIX followed by
	/// "Paused".
	/// </summary>
	private const string PREFIX = "SnappySnacks/";
	
	
	void Awake()
	{
		
		Instance = this;
		
		screen.onScreenActivated = OnScreenActivated;
		screen.onScreenDeactivated = OnScreenDeactivated;
		screen.onRefresh = OnScreenRefreshed;
		
	}
	
	void OnScreenRefreshed()
	{
		
	}
	
	void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		popUp.visible = false;

		if( HubCameraManager.Instance != null && HubCameraManager.Instance.freeRoamCamera)
		 HubCameraManager.Instance.ChangeCamera(CameraLocation.FREE_ROAMING, CameraChangeType.SNAP);

		playNewAmbientTrack(EXTERIOR_AMBIENT_TRACK_NAME);
		AudioFacade.Instance.StartMusic(MAIN_MENU_MUSIC);
	}
	
	void OnScreenDeactivated(){
		
	}
	
	public void onPlayerEnteredArea( string areaName )
	{
		
		// Only the hut entry area has its own link; every other area name leads to the games menu.
		switch( areaName )
		{
				
			case "HutEntryHitArea":
				stopRoaming();
				FlowFacade.Instance.FollowLink("Hut");
								
				break;
				
			default:
				stopRoaming();
				FlowFacade.Instance.FollowLink("GamesMenu");
				break;
		}
		
	}
	
	void stopRoaming()
	{
		if( HubCameraManager.Instance != null && HubCameraManager.Instance.freeRoamCamera)
		{
			// Clearing the parent leaves the roaming camera in place, so it no longer moves with
			// the object it was attached to.
			HubCameraManager.Instance.freeRoamCamera.transform.parent = null;
		}
	}
	
	void Update()
	{

	}
	
	public void showPopUp()
	{
		if(popUp.visible) return; // Already showing 
		
		popUp.visible = true;
		setLocalTextOnObject(popUpTitleText, PREFIX + POP_TITLE_KEY);
		
		// Button 1
		popUpChoice1Button.Activate();
		
		// Button 2
		popUpChoice2Button.Activate();
		
		setLocalTextOnObject( popUpBodyText, PREFIX + POP_BODY_PAUSE_KEY);
		setLocalTextOnObject( popUpChoice1Text, PREFIX + POP_BUTTON_MENU_KEY );
		setLocalTextOnObject( popUpChoice2Text, PREFIX + POP_BUTTON_CONTINUE_KEY );
		
	}
	
	void onChoiceOnePressed()
	{
		// Ignores the press unless the pop-up is open.
		if (!popUp.visible) return;
		FlowFacade.Instance.FollowGlobalLink("Dev");
	}
	
	void onChoiceTwoPressed()
	{
		popUp.visible = false;
	} 

	void onPausePressed(){
		
		showPopUp();

	}
	
}
