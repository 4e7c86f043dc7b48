/*
 * Drives the yowie selection view, which either shows the choice buttons under the selection
 * camera or, when AUTO_POP_UP_YOWIE names a yowie, opens that yowie's popup directly. Picking a
 * yowie fills the popup from localised keys built from its name and focuses the camera on it.
 * Saving stores the yowie on the ranger, sets AvatarScreen.YOWIE_SELECT_FLAG and moves on. The
 * static auto-pop-up value is cleared on each activation, and a Reset link makes saving return to
 * the ranger profile.
 */
using LitJson;
using System;
using UnityEngine;

public class ChooseYowieScreen : ScreenBase
{
	private const string LOCAL_KEY_PREFIX = "ChooseYowieScreen/";
	/// <summary>
	/// Joined with the pressed yowie name to form the localisation keys for the popup's tribe and
	/// description text.
	/// </summary>
	private const string LOCAL_YOWIE = "Yowie/";
	private const string LOCAL_TRIBE = "Tribe/";
	
	private const string NO_AUTO_POP_UP = "NoAutoPopup";
	/// <summary>
	/// Set elsewhere before this screen opens to pop a yowie up at once; reset to the sentinel at
	/// the end of every activation.
	/// </summary>
	public static string AUTO_POP_UP_YOWIE = NO_AUTO_POP_UP;
	
	public GUIEd_Object yowieButtons;
	public GUIEd_Object screenTitle;
	public GUIEd_Object popupMessage;
	public GUIEd_Object popupTitle;
	public GUIEd_Object popupTribe;
	public GUIEd_Object popupText;
	public GUIEd_Object saveButton;
	public GUIEd_Object _skipButtonLeft;
	public GUIEd_Object _skipButtonCenter;
	private GameDefines.YOWIE _yowie;
	
	private bool isAutoFocus;
	
	private bool _isFromProfile;
	
	void Start()
	{
		this.screen.onScreenActivated = OnScreenActivated;
	}
	
	private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		// Remembered so onSavePressed follows RangerProfile instead of NextScreen.
		_isFromProfile = link == "Reset";
		
		if (YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
		{
			//Disable movement
			var playerAvatarObject = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
			var exteriorControls = playerAvatarObject.GetComponent<ExteriorPlayerControls>();
			// Movement stays off until HidePopup turns it back on, which it does only in
			// auto-focus mode.
			exteriorControls.doAllowUserMovement = false;
		}
		
		this.playNewAmbientTrack(EXTERIOR_AMBIENT_TRACK_NAME);
		
		isAutoFocus = AUTO_POP_UP_YOWIE != NO_AUTO_POP_UP;
		
		if(isAutoFocus == false)
		{
			HidePopup();
			if(HubCameraManager.Instance != null)
			{
				HubCameraManager.Instance.ChangeCamera(CameraLocation.YOWIE_SELECT, CameraChangeType.SNAP);
				HubCameraManager.Instance.exteriorObjectsVisible = true;
				HubCameraManager.Instance.interiorObjectsVisible = false;
			}
			else
			{
				Debug.LogWarning("ChooseYowieScreen: Unable to find 'HubCameraManager.Instance'. Cannot activate YOWIE Select camera.");
			}
		}
		else
		{
			// Upper-cased because this Enum.Parse overload is case-sensitive and must match a
			// YOWIE name exactly.
			onYowiePressed(AUTO_POP_UP_YOWIE.ToUpper());
			// An auto-opened popup shows only the centre skip button, overriding the save and left
			// skip buttons that onYowiePressed just made visible.
			saveButton.visible = false;
			_skipButtonLeft.visible = false;
			_skipButtonCenter.visible = true;
		}
		
		// if it's a new member then we should prepare the tutorial animation and screen
		if (link == "NewMember" && Tutorial.Instance != null)
		{
			Tutorial.Instance.SetActive(true);
		}
		
		//Switch off auto pop up
		AUTO_POP_UP_YOWIE = NO_AUTO_POP_UP;
	}
	
	private void HidePopup()
	{
		yowieButtons.visible = true;
		
		screenTitle.visible = true;
		
		popupMessage.visible = false;
		saveButton.visible = false;
		_skipButtonLeft.visible = false;
		_skipButtonCenter.visible = false;
		if(HubCameraManager.Instance != null)
		{
			HubCameraManager.Instance.undoFocus();
		}
		
		// In auto-focus mode, closing the popup leaves for the HUD and restores the movement
		// disabled on activation.
		if(isAutoFocus)
		{
			Facades<FlowFacade>.Instance.FollowLink("HubHUD");
			if (YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
			{
				//Enable movement
				var playerAvatarObject = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
				var exteriorControls = playerAvatarObject.GetComponent<ExteriorPlayerControls>();
				exteriorControls.doAllowUserMovement = true;
			}
		}
		
	}
	
	private void onYowiePressed(string yowie)
	{
        Debug.Log("FLOW: yowie=" + yowie);
		
        // Throws if the string names no YOWIE, before any popup text or visibility changes.
        _yowie = (GameDefines.YOWIE)Enum.Parse(typeof(GameDefines.YOWIE), yowie);
		
		// help the user sort out which tribes each yowie belongs to
		ScreenBase.setLocalTextOnObject(popupTribe, LOCAL_TRIBE + yowie);
		ScreenBase.setLocalTextOnObject(popupText, LOCAL_YOWIE + yowie);
		ScreenBase.setTextOnObject(popupTitle, yowie);
        screenTitle.visible = false;
		
		
        popupMessage.visible = true;
		
		yowieButtons.visible = false;
		
		saveButton.visible = true;
		_skipButtonLeft.visible = true;
		_skipButtonCenter.visible = false;
		
		if(HubCameraManager.Instance != null)
		{
			HubCameraManager.Instance.focusOnYowie(yowie);
		}
    }
	
	private void onSavePressed()
	{
		HidePopup();
		
		Ranger.Instance.Yowie = _yowie;
		// AvatarScreen reads and clears this on activation, then resets the avatar to its
		// defaults.
		AvatarScreen.YOWIE_SELECT_FLAG = true;
		
		//Set the camera back to default
		if(HubCameraManager.Instance != null)
		{
			HubCameraManager.Instance.ChangeCamera(CameraLocation.YOWIE_SELECT, CameraChangeType.SNAP);
		}
		
		if(_isFromProfile)
		{
			Facades<FlowFacade>.Instance.FollowLink("RangerProfile");
		}
		else
		{
			Facades<FlowFacade>.Instance.FollowLink("NextScreen");
		}
		
	}
}
