/*
 * Runs the hut interior screen. Each frame, HutScreen flips the mouse position to a top-down
 * origin and passes it to one OverAreaChecker per assigned button; each checker reports hover
 * entry and exit to InteriorOverEffectsManager. Once the avatar's NavMeshAgent has arrived,
 * HutScreen also turns the player's avatar toward the interior camera. Activation starts interior
 * audio, may follow a level-up link, restores or snaps the camera and looks up the avatar, and
 * deactivation drops the avatar references.
 */
using UnityEngine;
using Highwire.FlowSystem;
using Highwire.FlowUtil;
using System;
using System.Collections.Generic; // needed for the List<> type
using LitJson;
using YOWAPP_AvatarLoading;

/// <summary>
/// Tracks hover state for one GUI area and reports only changes in that state.
/// </summary>
public class OverAreaChecker
{
	public GUIEd_Object areaToCheck;
	public InteriorAreas areaDesignation;
	
	private bool wasOver;
	
	public void update( Vector2 mousePos )
	{
		bool isOver = areaToCheck.screenBounds.Contains( mousePos );

		
		// Effects fire once on leaving or entering rather than every frame, and only when the area
		// is really interactive; wasOver is updated in every case.
		if( wasOver && !isOver )
		{
			if(InteriorOverEffectsManager.Instance != null && areaToCheck.isReallyInteractive) InteriorOverEffectsManager.Instance.outArea( areaDesignation );
		}
		else if( !wasOver && isOver )
		{
			if(InteriorOverEffectsManager.Instance != null && areaToCheck.isReallyInteractive) InteriorOverEffectsManager.Instance.overArea( areaDesignation );
		}
		
		wasOver = isOver;
		
	}
}

public class HutScreen : ScreenBase {
	
	public GUIEd_Object quizButton;
	public GUIEd_Object gamesButton;
	public GUIEd_Object exitButton;
	public GUIEd_Object stickerButton;
	public GUIEd_Object avatarButton;
	
	private GameObject playerAvatarObject;
	private NavMeshAgent playerNavMeshAgent;
	
	private static HutScreen _instance = null;
	public static HutScreen Instance{
		get {return _instance;}
	}
	
	/// <summary>
	/// Filled by addAreas on the first activation that finds it empty.
	/// </summary>
	private BetterList<OverAreaChecker > areasToCheck = new BetterList<OverAreaChecker>();
	
	void Awake() {
		if(_instance == null) {
			_instance = this;
		} else {
			// A duplicate keeps the existing instance but still registers its own screen
			// callbacks.
			Debug.LogWarning("[HutScreen] Instance already exists");
		}
		screen.onScreenActivated = OnScreenActivated;
		screen.onScreenDeactivated = OnScreenDeactivated;
		screen.onRefresh = OnScreenRefreshed;
	}
	
	void addAreas()
	{
		addNewAreaToCheck(quizButton, InteriorAreas.QUIZ);
		addNewAreaToCheck(gamesButton, InteriorAreas.GAMES);
		addNewAreaToCheck(exitButton, InteriorAreas.EXIT);
		addNewAreaToCheck(stickerButton, InteriorAreas.STICKERS);
		addNewAreaToCheck(avatarButton, InteriorAreas.AVATAR);
	}
	
	void addNewAreaToCheck(GUIEd_Object areaToCheck, InteriorAreas areaDesignation)
	{
		// Unassigned buttons are logged and skipped, so the list can hold fewer than five
		// checkers.
		if(areaToCheck == null)
		{
			Debug.Log("HutScreen: GUIEd_Object for area [" + areaDesignation + "] has not been set in the inspector!");
			return;
		}
		
		OverAreaChecker newArea = new OverAreaChecker();
		newArea.areaDesignation = areaDesignation;
		newArea.areaToCheck = areaToCheck;
		
		areasToCheck.Add(newArea);
	}
	
	void OnScreenRefreshed()
	{
		
	}
	
	void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		
		playNewAmbientTrack(INTERIOR_AMBIENT_TRACK_NAME);
		AudioFacade.Instance.StartMusic(MAIN_MENU_MUSIC);
		
		if( Ranger.Instance.hasLeveledUp )
		{
			Debug.Log("FLOW: LevelUp ");				
			FlowFacade.Instance.FollowLink("LevelUp");
		}
		// Areas are added only while the list is empty, so repeat activations don't create
		// duplicate checkers.
		if( areasToCheck.Count <= 0 ) addAreas(); // First time through, set up the check
		
		// Coming back from a focused view undoes the focus; otherwise the camera snaps straight to
		// the hut interior.
		if (HubCameraManager.Instance.isFocused())
		{
			HubCameraManager.Instance.undoFocus();
		}
		else
		{
			HubCameraManager.Instance.ChangeCamera(CameraLocation.HUT_INTERIOR, CameraChangeType.SNAP);
		}
			
		HubCameraManager.Instance.usedExitPoint("HutEntryHitArea");			
		WelcomeRangerScreen.WAS_FOCUSED_ON_AVATAR_PRIOR_FLAG = false;
		
		// Get player avatar and NavMeshAgent if it is in the scene
		if(YOWAPP_AvatarFacade.Instance != null && YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance) {
			// The avatar is fetched only when it has an active instance. Otherwise the fields are
			// left as they were, which is null after a deactivation, and that stops
			// makePlayerFaceCamera from running.
			playerAvatarObject = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
			playerNavMeshAgent = playerAvatarObject.GetComponent<NavMeshAgent>();
		}
	}
	
	void OnScreenDeactivated() {
		playerAvatarObject = null;
		playerNavMeshAgent = null;
	}

	void onButtonPressed(string link)
	{
		// Clears the avatar screen's yowie-select flag before any navigation from the hut.
		AvatarScreen.YOWIE_SELECT_FLAG = false;
		
		Debug.Log("FLOW: Hut Screen " + link);
		FlowFacade.Instance.FollowLink(link);
	}
	
	void Update()
	{
		makePlayerFaceCamera();
		checkOverAreas();
	}
	
	void checkOverAreas( )
	{
		if( areasToCheck == null || areasToCheck.Count <= 0) return;
		
		
		// Input.mousePosition has its origin at the bottom left, so y is flipped; on a
		// 768-pixel-high screen, a mouse y of 100 becomes 668.
		Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height- Input.mousePosition.y);
		
		for(int i=0;i<areasToCheck.Count;i++)
		{
			areasToCheck[i].update(mousePos);
		}
		
	}
	
	void makePlayerFaceCamera()
	{
		// The avatar is turned only once its agent is within 0.1 units of its destination, so
		// turning happens while it is stopped or nearly stopped.
		if(playerAvatarObject == null || playerNavMeshAgent == null || playerNavMeshAgent.remainingDistance > 0.1f) return;
		
		Vector3 relativePos = HubCameraManager.Instance.hutInteriorCamera.transform.position - playerAvatarObject.transform.position;
		relativePos.y = 0; // Keep the rotation only on the y-axis
		relativePos.Normalize();
		
		Quaternion rotation = Quaternion.LookRotation(relativePos);
		
		// The avatar turns at most 180 degrees per second, which is 6 degrees in a 1/30 s frame,
		// so a full about-face takes one second.
		playerAvatarObject.transform.rotation = Quaternion.RotateTowards(playerAvatarObject.transform.rotation, rotation, 180 * Time.deltaTime);
	}
	
}
