/*
 * Shows the ranger hut screen in welcome or profile mode. On activation, a "rangerStatus" of
 * "Profile" selects profile mode, and any other value, including none, selects welcome mode. The
 * screen snaps the hub camera to the hut interior, then focuses on the live avatar or draws a
 * portrait instead. It fills the ranger's name, level, XP bar and badge, and a refresh repeats
 * this. Update turns the avatar toward the hut camera once its nav agent has arrived.
 */
using UnityEngine;
using LitJson;

public class WelcomeRangerScreen : ScreenBase
{

	private const string STATUS_WELCOME = "Welcome";
	private const string STATUS_PROFILE = "Profile";

	private const string LOCAL_KEY_TITLE_WELCOME = "TitleWelcome";
	private const string LOCAL_KEY_TITLE_PROFILE = "TitleProfile";
	private const string LOCAL_KEY_BUTTON_WELCOME = "ButtonWelcome";
	private const string LOCAL_KEY_BUTTON_PROFILE = "ButtonProfile";
	private const string LOCAL_KEY_LEVEL = "Level";

    private const string LOCAL_KEY_PREFIX = "WelcomeRangerScreen/";
    private const string RANGER_KEY_PREFIX = "Ranger/";

	// HUT INTERIOR STUFFS
	private GameObject playerAvatarObject = null;
	/// <summary>
	/// Set only when the player's avatar has an active instance; Update needs both to rotate the
	/// avatar.
	/// </summary>
	private NavMeshAgent playerNavMeshAgent = null;

	public GUIEd_Object[] badges;
	public GUIEd_Object resetRangerButton;
	public GUIEd_Object buttonText;
    public GUIEd_Object titleText;
    public GUIEd_Object instructionsMessage;
    public GUIEd_Object progressMessage;

    // Graphics
    public GUIEd_Object avatarPortraitArea;
    public GUIEd_Object rangerBadge;
    public GUIEd_Object rangerNameText;
    public GUIEd_Object rangerLevelText;
    public GUIEd_Object rangerYowieText;
    public GUIEd_Object levelText;
    public GUIEd_Object levelBar;

    // Quests
    public GUIEd_Object progressStickers;
    public GUIEd_Object progressCrystals;
    public GUIEd_Object progressQuestions;

    private bool displayWelcome = true;

    /// <summary>
    /// Static, so another screen can set it before this one activates. When true, the focus call
    /// passes 0 instead of 1, and it is reset to false after every activation.
    /// </summary>
    public static bool WAS_FOCUSED_ON_AVATAR_PRIOR_FLAG = false;

    void Awake()
    {
        screen.onScreenActivated = OnScreenActivated;
        screen.onRefresh = OnRefresh;
        screen.onScreenDeactivated = OnScreenDeactivated;
    }

    void OnScreenDeactivated()
    {
        if (avatarPortraitArea != null)
        {
            AvatarPortrait.clearPortrait();
        }
    }

    void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
    {
		// Handle the avatar's portrait orthonormal render (if available) & how the hub's camera should be focused on the display (if relevant).
		string rangerStatus = (string)locationData.TryGet("rangerStatus");
        // A missing status is null, which is not "Profile", so it gives welcome mode.
        displayWelcome = rangerStatus != STATUS_PROFILE;

        // Set the hub's camera correctly
        if (HubCameraManager.Instance != null) {

            HubCameraManager.Instance.ChangeCamera(
                CameraLocation.HUT_INTERIOR,
                CameraChangeType.SNAP
            );

        }

        if (YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
        {
			// setup avatar object & the nav mesh agent
            playerAvatarObject = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
            // The nav agent lets Update wait until the avatar has nearly stopped before turning
            // it.
            playerNavMeshAgent = playerAvatarObject.GetComponent<NavMeshAgent>();

			// Make the camera focus on the avatar
			HubCameraManager.Instance.focusCameraOn(
				playerAvatarObject.transform,
				true,
				WAS_FOCUSED_ON_AVATAR_PRIOR_FLAG ? 0f : 1f
			);

		}
		else if (avatarPortraitArea != null)
		{
			// The portrait is used only when there is no live avatar, and it is cleared on
			// deactivation.
			AvatarPortrait.showPortrait(avatarPortraitArea.screenBounds, false);
		}

		DisplayRangerDetails();

		// Chill out! It might have been focused by the prior screen already
		WAS_FOCUSED_ON_AVATAR_PRIOR_FLAG = false;

    }

    private void OnRefresh()
    {
        DisplayRangerDetails();
    }

    private void DisplayRangerDetails()
    {
        // refresh the ranger account (this way we get eventual updates to achievements/progress/etc)
        if (Ranger.Instance != null)
        {
            Ranger.Instance.SetAccount();

            setTextOnObject(rangerNameText, Ranger.Instance.Username);
            setTextOnObject(rangerYowieText, Ranger.Instance.Yowie.ToString());

            string levelText = Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_LEVEL);
            // The description key is built from the level, e.g. level 3 reads "Ranger/Level3".
            string rangerLevelDescription = Facades<LocalisationFacade>.Instance.GetString(RANGER_KEY_PREFIX + "Level" + Ranger.Instance.level);
            // The "[level]" placeholder becomes the number, so a level-4 ranger gets "4" in its
            // place.
            levelText = levelText.Replace("[level]", "" + Ranger.Instance.level);

            if(levelBar != null)
            {
                // Fill is progress within the current level. If getLevelXP gives 300 for this
                // level and 200 for the previous one, with 250 XP: 50 / 100 = 0.5. XP below the
                // previous threshold is clamped to 1, and a zero span gives 0.
                int curLevelXp = GameDefines.GlobalDefines.getLevelXP(Ranger.Instance.level);
                int prevLevelXp = GameDefines.GlobalDefines.getLevelXP(Ranger.Instance.level-1);
                int levelXp = curLevelXp - prevLevelXp;
                int xp = Ranger.Instance.xp - prevLevelXp;
                if(xp < 1)
                {
                    xp = 1;
                }
                levelBar.width = levelXp == 0 ? 0 : (float)xp / (float)levelXp;
            }

            setTextOnObject (rangerLevelText, rangerLevelDescription);
            setTextOnObject (this.levelText, levelText);

            DisplayRangerBadge(Ranger.Instance.level);
        }


        if (displayWelcome)
        {
            if (StickerFacade.Instance != null)
            {
                // Welcome mode unlocks the intro sticker and refreshes the stickerbook buttons so
                // the sticker shows as owned.
                StickerFacade.Instance.UnlockIntroScreenSticker();
                if (StickerbookScreen.Instance != null && StickerbookScreen.Instance.scene != null)
                {
                    StickerbookScreen.Instance.scene.refreshStickerButtons();
                }
            }

            if (resetRangerButton != null)
            {
                resetRangerButton.visible = false;
            }
            if (instructionsMessage != null)
            {
                instructionsMessage.visible = true;
            }
            if (progressMessage != null)
            {
                progressMessage.visible = false;
            }

            setLocalTextOnObject(buttonText, LOCAL_KEY_PREFIX + LOCAL_KEY_BUTTON_WELCOME);
            setLocalTextOnObject(titleText, LOCAL_KEY_PREFIX + LOCAL_KEY_TITLE_WELCOME);
        }
        else
        {
            resetRangerButton.visible = true;
            instructionsMessage.visible = false;
            progressMessage.visible = true;

            setLocalTextOnObject(buttonText, LOCAL_KEY_PREFIX + LOCAL_KEY_BUTTON_PROFILE);
            setLocalTextOnObject(titleText, LOCAL_KEY_PREFIX + LOCAL_KEY_TITLE_PROFILE);

            // Profile mode shows the totals for owned stickers, crystals and quiz answers.
            setTextOnObject(progressStickers, ""+StickerFacade.Instance.stickersOwned.Count);
            setTextOnObject(progressCrystals, ""+Ranger.Instance.crystalsTotal);
            setTextOnObject(progressQuestions, ""+Ranger.Instance.quizTotal);

        }

    }

    /// <summary>
    /// Loops from 0 to MAX_LEVEL inclusive, so badges needs MAX_LEVEL + 1 entries. Only the badge
    /// at the ranger's level is shown, and a level outside that range shows none.
    /// </summary>
    private void DisplayRangerBadge(int level)
    {
        // Loop through each badge and turn on appropriate badge for level
        for(int i=0; i<=GameDefines.GlobalDefines.MAX_LEVEL; i++)
        {
            badges[i].visible = (level == i);
        }
    }

    private void onPlayPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink ("Hut");
    }

    private void OnResetPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink ("Reset");
    }

    void Update()
    {
		// LOOK AT THE CAMERA IN THE HUT (only when avatar has reached desired destination)
		if (
			playerAvatarObject != null &&
			playerNavMeshAgent != null &&
			playerNavMeshAgent.remainingDistance <= 0.1f
		) {

			// Look at hut camera
			Vector3 lookAtVec = HubCameraManager.Instance.hutInteriorCamera.transform.position - playerAvatarObject.transform.position;
			// Zeroing y keeps the turn on the vertical axis, so the avatar never tilts up or down.
			lookAtVec.y = 0;
			lookAtVec.Normalize();
			Quaternion desiredHeading = Quaternion.LookRotation(lookAtVec);
			// Turns at most 180 degrees per second, e.g. 3 degrees per frame at 60 fps, so a half
			// turn takes one second.
			playerAvatarObject.transform.rotation = Quaternion.RotateTowards(
				playerAvatarObject.transform.rotation,
				desiredHeading,
				180f * Time.deltaTime
			);

		}

    }

}
