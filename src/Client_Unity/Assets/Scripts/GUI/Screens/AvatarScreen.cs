using UnityEngine;
using LitJson;

public class AvatarScreen : ScreenBase
{
	public static bool DO_DEBUG = false;
    /// <summary>
    /// Minimum seconds between wheel clicks. Update counts it down only while neither wheel is
    /// LOCKED.
    /// </summary>
    private const float CLICK_COOLDOWN = 0.25f;
	
	/// <summary>
	/// Set when a YOWIE is saved on the select screen. It is read and cleared on activation, so it
	/// affects only the next activation of this screen.
	/// </summary>
	public static bool YOWIE_SELECT_FLAG;
	
	public GUIEd_Object hutButton;
	public GUIEd_Object nextButton;
	
	private bool isWaitingForGender;
	private bool didComeFromYOWIESelect;
	private float clickCooldown;
	
	private GameObject playerAvatarObject;
	private UnityEngine.NavMeshAgent playerNavMeshAgent;
	
	public bool canUseLeftWheel = true;
	public bool canUseRightWheel = true;
	public bool canUseGenderButtons = true;
	public bool canUseSlotButtons = true;


    void Awake()
    {
        this.screen.onScreenActivated = OnScreenActivated;
        this.screen.onRefresh = OnScreenRefreshed;
    }

    void Update()
    {
		makePlayerFaceCamera();
		
		// The cooldown drains only while both wheels are unlocked. A click made during a locked
		// spin therefore keeps blocking clicks until the wheels unlock and the remainder runs out.
		if(clickCooldown > 0.0f && ChangingRoomManager.Instance.rightWheel._state != WheelMovementState.LOCKED
			&& ChangingRoomManager.Instance.leftWheel._state != WheelMovementState.LOCKED)
		{
			clickCooldown -= Time.deltaTime;
		}
    }
	
	private void makePlayerFaceCamera()
	{
		// The avatar only turns once its agent is within 0.1 of its destination, so it never
		// fights the agent's own steering while walking.
		if(playerAvatarObject == null || playerNavMeshAgent == null || playerNavMeshAgent.remainingDistance > 0.1f)
			return;
		
		Vector3 diff = HubCameraManager.Instance.hutInteriorCamera.transform.position - playerAvatarObject.transform.position;
		// Flattening keeps the turn about the vertical axis only, so the avatar never tilts toward
		// a raised camera.
		diff.y = 0.0f;
		diff.Normalize();
		
		Quaternion target = Quaternion.LookRotation(diff);
		// Turns at most 180 degrees per second. At 60 fps that is 3 degrees a frame, so a full
		// about-face takes one second.
		playerAvatarObject.transform.rotation = Quaternion.RotateTowards(playerAvatarObject.transform.rotation, target , 180 * Time.deltaTime);
	}
	
	private void OnScreenRefreshed()
	{
	}
	
	private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		//Change the camera if needed
		if(HubCameraManager.Instance != null)
		{
			HubCameraManager.Instance.ChangeCamera(CameraLocation.HUT_INTERIOR_CHANGING_ROOM, CameraChangeType.SNAP);
		}
		
		// The flag is copied and then cleared, so later activations start the room normally unless
		// the select screen sets it again.
		didComeFromYOWIESelect = YOWIE_SELECT_FLAG;
		YOWIE_SELECT_FLAG = false;
		
		if(didComeFromYOWIESelect)
		{
			this.playNewAmbientTrack(INTERIOR_AMBIENT_TRACK_NAME);
			
			//Reset the avatar's details to default, get the details of the default avatar
			YOWAPP_AvatarFacade.Instance.releaseCurrentPlayersAvatar();
			// This runs after the release, so it reads the reset default avatar's details.
			var avatarInfo = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo();
			onGenderChosen(avatarInfo.getBoolProperty("isMale"));
			
		}
		else
		{
			ChangingRoomManager.Instance.startNormally();
		}
		
		if(hutButton != null)
		{
			// Hidden on the new-avatar path, which can only go back to the YOWIE select screen.
			hutButton.visible = !didComeFromYOWIESelect;
		}
		
		if(YOWAPP_AvatarFacade.Instance != null && YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
		{			
			// These are fetched after the room has started, so they refer to the avatar that
			// exists at that point.
			playerAvatarObject = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
			playerNavMeshAgent = playerAvatarObject.GetComponent<UnityEngine.NavMeshAgent>();
		}
	}

	/// <summary>
	/// Edits are kept only when changing an existing avatar. On the new-avatar path the room is
	/// cleared and the flow returns to ChooseYowie instead.
	/// </summary>
	private void onBackPressed()
	{
		if(didComeFromYOWIESelect == false
			&& YOWAPP_AvatarFacade.Instance != null
			&& ChangingRoomManager.Instance != null)
		{
			YOWAPP_AvatarFacade.Instance.setCurrentPlayersAvatarInfo(ChangingRoomManager.Instance.playerAvatarCopy);
		}

		if(didComeFromYOWIESelect) {
			if (ChangingRoomManager.Instance != null) {
				ChangingRoomManager.Instance.clearRoom();
			}
			Facades<FlowFacade>.Instance.FollowLink("ChooseYowie");
		} else  {
			Ranger.Instance.UpdateAvatar();
			LoadingScreen.NavigateToHub();
		}
		
		// With the copy cleared, every slot, gender and wheel handler returns early until a new
		// copy exists.
		ChangingRoomManager.Instance.playerAvatarCopy = null;
	}
	
	private void onNextPressed()
	{
		if(YOWAPP_AvatarFacade.Instance != null && ChangingRoomManager.Instance != null)
		{
			// Commits the edited copy before the flow moves on.
			YOWAPP_AvatarFacade.Instance.setCurrentPlayersAvatarInfo(ChangingRoomManager.Instance.playerAvatarCopy);
			Ranger.Instance.UpdateAvatar();
		}

		Facades<FlowFacade>.Instance.FollowLink("EnterDetails");
		
		// Clearing the copy stops further edits from this screen.
		ChangingRoomManager.Instance.playerAvatarCopy = null;
	}

	private void onLegsBackPressed()
	{
		//If we can't use the back button for the legs options or the changing room reference is null, then return
		if(canUseSlotButtons == false
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
		{
			return;
		}
		
		//Otherwise the underlying avatar data can be updated
		AvatarProperty property = ChangingRoomManager.Instance.playerAvatarCopy.getProperty("legIndex");
		// Steps the index by one without any range check here.
		property.integer--;
		ChangingRoomManager.Instance.playerAvatarCopy.setProperty(property);
		
		//And the changing room manager should be updated
		ChangingRoomManager.Instance.lastKeyChanged = "legColour";
		ChangingRoomManager.Instance.snapRightWheelToColourIndex();
	}
	
	private void onLegsNextPressed()
	{
		//If we can't use the next button for the legs options or the changing room reference is null, then return
		if(canUseSlotButtons == false
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
		{
			return;
		}
		
		//Otherwise the underlying avatar data can be updated
		AvatarProperty property = ChangingRoomManager.Instance.playerAvatarCopy.getProperty("legIndex");
		property.integer++;
		ChangingRoomManager.Instance.playerAvatarCopy.setProperty(property);
		
		//And the changing room manager should be updated
		ChangingRoomManager.Instance.lastKeyChanged = "legColour";
		ChangingRoomManager.Instance.snapRightWheelToColourIndex();
	}
	
	private void onHeadBackPressed()
	{
		//If we can't use the back button for the head options or the changing room reference is null, then return

		if(canUseSlotButtons == false
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
		{
			return;
		}
		
		//Otherwise the underlying avatar data can be updated
		AvatarProperty property = ChangingRoomManager.Instance.playerAvatarCopy.getProperty("hairIndex");
		property.integer--;
		ChangingRoomManager.Instance.playerAvatarCopy.setProperty(property);
		
		//And the changing room manager should be updated
		ChangingRoomManager.Instance.lastKeyChanged = "hairColour";
		ChangingRoomManager.Instance.snapRightWheelToColourIndex();
	}
	
	private void onHeadNextPressed()
	{
		//If we can't use the next button for the head options or the changing room reference is null, then return
		if(canUseSlotButtons == false
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
		{
			return;
		}
		
		//Otherwise the underlying avatar data can be updated

		AvatarProperty property = ChangingRoomManager.Instance.playerAvatarCopy.getProperty("hairIndex");
		property.integer++;
		ChangingRoomManager.Instance.playerAvatarCopy.setProperty(property);
		
		//And the changing room manager should be updated
		ChangingRoomManager.Instance.lastKeyChanged = "hairColour";
		ChangingRoomManager.Instance.snapRightWheelToColourIndex();
	}
	
	private void onTopBackPressed()
	{
		//If we can't use the back button for the top options or the changing room reference is null, then return
		if(canUseSlotButtons == false
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
		{
			return;
		}
		
		//Otherwise the underlying avatar data can be updated
		AvatarProperty property = ChangingRoomManager.Instance.playerAvatarCopy.getProperty("topIndex");
		property.integer--;
		ChangingRoomManager.Instance.playerAvatarCopy.setProperty(property);
		
		//And the changing room manager should be updated
		ChangingRoomManager.Instance.lastKeyChanged = "topColour";
		ChangingRoomManager.Instance.snapRightWheelToColourIndex();
	}
	
	private void onTopNextPressed()
	{
		//If we can't use the next button for the top options or the changing room reference is null, then return
		if(canUseSlotButtons == false
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
		{
			return;
		}
		
		//Otherwise the underlying avatar data can be updated	
		AvatarProperty property = ChangingRoomManager.Instance.playerAvatarCopy.getProperty("topIndex");
		property.integer++;
		ChangingRoomManager.Instance.playerAvatarCopy.setProperty(property);
		
		//And the changing room manager should be updated
		ChangingRoomManager.Instance.lastKeyChanged = "topColour";
		ChangingRoomManager.Instance.snapRightWheelToColourIndex();
	}
	
	private void onBoyPressed()
	{
		onGenderPressed(true);
	}
	
	private void onGirlPressed()
	{
		onGenderPressed(false);
	}
	
	/// <summary>
	/// The press is ignored when the buttons are disabled or there is no copy. Pressing the gender
	/// already set is also ignored, unless a gender is still awaited.
	/// </summary>
	private void onGenderPressed(bool isMale)
	{
		//If we can't use the gender buttons or the changing room reference is null, then return
		if(canUseGenderButtons == false
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
		{
			// If the buttons are enabled here, the only cause left is a null copy.
			if(AvatarScreen.DO_DEBUG) Debug.Log("AvatarScreen: Unable to press '"+(isMale ? "Boy" : "Girl")+"' button. " + (canUseGenderButtons ? "Changing room avatar reference was null!": "Gender buttons are disabled!"));
			return;
		}
		
		//Otherwise the underlying avatar data can be updated, but only if we're not waiting for a gender
		//or the current gender is the same as the one that was just pressed.
		
		AvatarProperty property = ChangingRoomManager.Instance.playerAvatarCopy == null ? null : ChangingRoomManager.Instance.playerAvatarCopy.getProperty("isMale");
		if(isWaitingForGender == false && property != null && property.boolean == isMale)
		{
			if(AvatarScreen.DO_DEBUG) Debug.Log("AvatarScreen: Unable to press '"+(isMale ? "Boy" : "Girl")+"' button. " + (property == null ? "Gender property was null!": "Gender is already set to '"+(isMale ? "Boy" : "Girl")+"'"));
			return;
		}

		if(AvatarScreen.DO_DEBUG) Debug.Log("AvatarScreen: Setting gender boolean to '"+isMale+"' for gender '"+(isMale ? "Boy" : "Girl")+"'. ");
		
		//the gender of the avatar changes
		if (property != null) {
			property.boolean = isMale;
			ChangingRoomManager.Instance.playerAvatarCopy.setProperty(property);
		}

		// Only while waiting does a press also commit the gender and start the room.
		if(isWaitingForGender)
		{
			onGenderChosen(isMale);
		}
	}
	
	/// <summary>
	/// Commits the gender, re-enables the wheels and slot buttons, and starts the room instantly.
	/// The gender buttons' flag is left as it was.
	/// </summary>
	private void onGenderChosen(bool isMale)
	{
		isWaitingForGender = false;

		// The change is made on a copy and then set back, so the whole info is replaced in one
		// call.
		var avatarInfo = YOWAPP_AvatarFacade.Instance.getCopyOfCurrentPlayersAvatarInfo();
		var avatarGenderProperty = avatarInfo.getProperty("isMale");
		avatarGenderProperty.boolean = isMale;
		
		//Update the new avatar info to reflect the gender
		YOWAPP_AvatarFacade.Instance.setCurrentPlayersAvatarInfo(avatarInfo);

		//Enable the left and right wheels on the left and right, and enable the slot buttons for selection
		canUseLeftWheel = true;
		canUseRightWheel = true;
		canUseSlotButtons = true;
		
		//Start changing room
		ChangingRoomManager.Instance.startInstantly();
	}

	/// <summary>
	/// A negative change moves up the wheel. Example: currentIndex 3 with UpTwo targets 1.
	/// </summary>
	private void onChangeLeftIndex(int indexChange)
	{
		//If we can't use the left wheel, which is possible during the tutorial
		//or the wheel is currently moving, then do nothing.
		if(canUseLeftWheel == false
			|| clickCooldown > 0
			|| ChangingRoomManager.Instance == null
			|| ChangingRoomManager.Instance.leftWheel == null
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
			return ;
		
		if(ChangingRoomManager.Instance.leftWheel._state != WheelMovementState.LOCKED)
		{
			AudioFacade.Instance.PlaySound("gui_wheel_select");                 
			// The target is computed from currentIndex, not from the previous target, so repeated
			// presses during a spin do not add up.
			ChangingRoomManager.Instance.leftWheel.targetIndex = ChangingRoomManager.Instance.leftWheel.currentIndex + indexChange;
		}
		
		// This is set even when the wheel is locked, so a rejected click still starts the
		// cooldown.
		clickCooldown = CLICK_COOLDOWN;
	}
	
	private void onChangeRightIndex(int indexChange)
	{
		if(canUseRightWheel == false 
			|| clickCooldown > 0
			|| ChangingRoomManager.Instance == null
			|| ChangingRoomManager.Instance.rightWheel == null
			|| ChangingRoomManager.Instance.playerAvatarCopy == null)
			return ;
		
		if(ChangingRoomManager.Instance.rightWheel._state != WheelMovementState.LOCKED)
		{
			AudioFacade.Instance.PlaySound("gui_wheel_select");   
			ChangingRoomManager.Instance.rightWheel.targetIndex = ChangingRoomManager.Instance.rightWheel.currentIndex + indexChange;
		}
		
		clickCooldown = CLICK_COOLDOWN;
	}
	
	
	/// <summary>
	/// Up buttons pass negative steps and down buttons positive ones, by one or two.
	/// </summary>
	private void onLeftWheelUpPressed()
	{
		onChangeLeftIndex(-1);
	}
	
	private void onLeftWheelUpTwoPressed()
	{
		onChangeLeftIndex(-2);
	}
	
	private void onLeftWheelDownPressed()
	{
		onChangeLeftIndex(1);
	}
	private void onLeftWheelDownTwoPressed()
	{
		onChangeLeftIndex(2);
	}
	
	
	
	private void onRightWheelUpPressed()
	{
		onChangeRightIndex(-1);
	}
	
	private void onRightWheelUpTwoPressed()
	{
		onChangeRightIndex(-2);
	}
	
	private void onRightWheelDownPressed()
	{
		onChangeRightIndex(1);
	}
	private void onRightWheelDownTwoPressed()
	{
		onChangeRightIndex(2);
	}
}
