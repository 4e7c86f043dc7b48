/*
 * Drives the stickerbook screen. On activation it reads optional "stickerbookScreenArgs" from the
 * location data and then the link data. If the sticker facade has already loaded, it shows at
 * once; otherwise it shows a spinner and Update polls until loading finishes. Both routes end in
 * OnScreenActivatedAndReadyToShow, which starts the one-time Init coroutine, runs queued actions,
 * applies the requested environment index and clears popups. The animal info, code entry and
 * invalid-code popups share popup_Fade and the menu bar's active flag. While any popup shows, the
 * interactivity hook limits input to objects under the popups. A GUIYowie client is created on
 * activation, destroyed on deactivation, and used to show a message on new unlocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LitJson;

public class StickerbookScreen : ScreenBase
{
    /// <summary>
    /// Localisation keys. Each is appended to LOCAL_KEY_PREFIX before lookup, e.g.
    /// "StickerbookScreen/PleaseWait".
    /// </summary>
    private const string LOCAL_KEY_WAIT = "PleaseWait";
    private const string LOCAL_KEY_INVALID_CRYSTALS = "InvalidCrystals";
    private const string LOCAL_KEY_INVALID_LEVEL = "InvalidLevel";
    private const string LOCAL_KEY_INVALID_CODE = "InvalidCode";
    private const string LOCAL_KEY_RISK = "Risk";
    private const string LOCAL_KEY_HINT1 = "CodeHint";
    private const string LOCAL_KEY_HINT2 = "YowieHint";
    private const string LOCAL_KEY_PREFIX = "StickerbookScreen/";

    public const int NUM_STICKER_BUTTONS_TO_SHOW = 6;

    // assets start
    public GUIEd_Object container_DESERT;
    public GUIEd_Object container_WATERWAY;
    public GUIEd_Object container_TREETOPS;
    public GUIEd_Object container_RAINFOREST;
    public GUIEd_Object container_SWAMP;
    public GUIEd_Object container_WOODS;

    public StickerScene scene;

    public GUIEd_Object stickerButtonPrefab;
    public GUIEd_Object stickerPrefab;

    public GUIEd_Object stickerArrowLeft;
    public GUIEd_Object stickerArrowRight;

    public GUIEd_Object popup_Fade;
    public GUIEd_Object popup_AnimalInfo;
    public GUIEd_Object popup_CodeInvalid;
    public GUIEd_Object popup_EnterCode;

    public GUIEd_Object codeInputArea;
    public GUIEd_Object enterCodeTitle;
    public GUIEd_Object codeHint;

    public GUISkin guiSkin;

    public GUIEd_Object stickerContainer;
    public GUIEd_Object loadSpinner;

    public GUIEd_Object animalInfoImage;
    public GUIEd_Object animalVideo;

    public GUIEd_Object animalInfoName;
    public GUIEd_Object animalInfoLatin;
    public GUIEd_Object animalInfoLatinLabel;
    public GUIEd_Object animalInfoEats;
    public GUIEd_Object animalInfoEatsLabel;
    public GUIEd_Object animalInfoConservation;
    public GUIEd_Object animalInfoDescription;
    public GUIEd_Object animalInfoStatus;
    public GUIEd_Object animalInfoFound;
    public GUIEd_Object animalInfoFoundLabel;
    public GUIEd_Object animalInfoBannerColor;
    public GUIEd_Object animalInfoEndangered;
    public GUIEd_Object animalInfoNewRescueTitle;

    public GUIEd_DragArea dragArea;

    public static StickerbookScreen Instance = null;
    // assets end

    public string codeEntered = "";
    public StickerButton stickerButtonEnteringCodeFor = null;

    /// <summary>
    /// Both read through Ranger and fall back to 0 when no Ranger instance exists.
    /// </summary>
    public int level { get { return Ranger.Instance == null ? 0 : Ranger.Instance.level; } }
    public int crystals { get { return Ranger.Instance == null ? 0 : Ranger.Instance.crystals; } }

    public float stickerWidth;
    public float stickerHeight;

    private bool _hasHitReturn;

    private bool _isInit = false;
    public bool hasInited { get { return _isInit; } }

    /// <summary>
    /// Set when activation happens before sticker data has loaded. Update polls the facade while
    /// this is true and clears it when the facade reports loaded, so the deferred show path runs
    /// once.
    /// </summary>
    private bool _waitingForDownload = false;

    // Updated to handle environment changes from other screens
    private int _initEnvironmentIndex = 0; // What environment to set when activated.

    // Updated to handle request from IntroScreen
    private bool _isWantShowIntroScreenAnimalInfoOnInit = false;

    // Updated to handle actions to run before showing
    private System.Action _onReadyToShowActions = null;

    /// <summary>
    /// A value of 0 means no client. OnScreenActivated creates one only while this is 0, and
    /// ShowAnimalInfo and HideAnimalInfo talk to GUIYowie only when it is nonzero.
    /// </summary>
    private int _guiYowieClientId;

    void Awake()
    {
        Instance = this;
        screen.onScreenActivated = OnScreenActivated;
        screen.onScreenDeactivated = OnScreenDeactivated;
        // Stickers are square and sized from the screen height, so a 1080 px tall screen gives 108
        // by 108 px stickers.
        stickerWidth = Screen.height * 0.1f;
        stickerHeight = stickerWidth;
    }

    /// <summary>
    /// Runs scene environment setup, waits for the stickers to load, waits one more frame so scene
    /// objects can apply their state, then sets _isInit and calls the callback.
    /// OnScreenActivatedAndReadyToShow starts it without a callback when the screen has not been
    /// initialised yet.
    /// </summary>
    public IEnumerator Init(Action onCompleteCallback = null)
    {
        // Stored in a field so it survives the yields below; a second call to Init replaces the
        // stored callback.
        this.onCompleteCallback = onCompleteCallback;

        // Init the Scene Environments (everything but stickers)
        scene.Init();

        // Init the stickers in the scene
        yield return scene.LoadStickers();

        // Leave the scene to realize state changes. i.e.: EnvironmentStrip.refresh()
        yield return new WaitForEndOfFrame();

        // Set only after the end-of-frame wait, so hasInited stays false until the stickers are
        // loaded and the scene has had a frame.
        _isInit = true;

        if (this.onCompleteCallback != null)
        {
            onCompleteCallback();
        }
    }

    private Action onCompleteCallback;

    void Update()
    {
        // Escape closes every popup, whichever one is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HideAllPopups();
        }

        if (_waitingForDownload)
        {
            // The facade finished loading while the spinner was up: stop polling and run the same
            // show path as an immediate activation.
            if (Facades<StickerFacade>.Instance._pLoaded)
            {
                _waitingForDownload = false;
                loadSpinner.visible = false;
                OnScreenActivatedAndReadyToShow();
            }
        }
    }

    void OnScreenDeactivated()
    {
        // Destroy GUIYowie client when leaving the screen.
        if(GUIYowie.Instance != null)
        {
            // The id is passed by ref, so the call can change the stored id. OnScreenActivated
            // creates a new client only when the id is 0.
            GUIYowie.Instance.DestroyClient(ref _guiYowieClientId);
        }

        // Remove isObjectInteractive modifications.
        if(Facades<GUILayoutFacade>.Instance != null)
        {
            // Unhooking here stops the popup-based input filter from affecting other screens after
            // this one is left.
            Facades<GUILayoutFacade>.Instance.OnIsObjectInteractive -= onIsObjectInteractive;
        }
    }

    /// <summary>
    /// Location args are processed before link args. When both carry an environmentIndex, the
    /// link's value is applied last and wins.
    /// </summary>
    void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
    {
        // Process extra data in Screen operations.
        if(locationData != null)
        {
            JsonData screenArgs = locationData.TryGet("stickerbookScreenArgs");
            if(screenArgs != null)
            {
                _ProcessScreenArgs(screenArgs);
            }
        }

        if(linkData != null)
        {
            JsonData screenArgs = linkData.TryGet("stickerbookScreenArgs");
            if(screenArgs != null)
            {
                _ProcessScreenArgs(screenArgs);
            }
        }

        // Create GUIYowie client for sticker more info (yowie mail).
        if(GUIYowie.Instance != null && _guiYowieClientId == 0)
        {
            _guiYowieClientId = GUIYowie.Instance.CreateClient();
        }

        // If the facade is missing or still loading, popups are cleared, the spinner and a
        // localised wait title are shown, and Update finishes the job later.
        if (Facades<StickerFacade>.Instance != null && Facades<StickerFacade>.Instance._pLoaded) {
            OnScreenActivatedAndReadyToShow();
        }
        else {
            HideAllPopups();

            _waitingForDownload = true;
            loadSpinner.visible = true;
            scene.setTitleText(Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_WAIT));
        }

        // Listen for isObjectInteractive modifications.
        if(Facades<GUILayoutFacade>.Instance != null)
        {
            // Removing before adding keeps a single subscription when the screen is activated
            // repeatedly.
            Facades<GUILayoutFacade>.Instance.OnIsObjectInteractive -= onIsObjectInteractive;
            Facades<GUILayoutFacade>.Instance.OnIsObjectInteractive += onIsObjectInteractive;
        }
    }

    /// <summary>
    /// Ignores null or non-object args. It handles "showIntroCodeInfo" (a true boolean) and
    /// "environmentIndex" (an int); all other keys are ignored.
    /// </summary>
    private void _ProcessScreenArgs(JsonData screenArgs)
    {
        if(screenArgs == null || !screenArgs.IsObject)
        {
            return;
        }

        JsonData showIntroCodeInfo = screenArgs.TryGet("showIntroCodeInfo");
        if(showIntroCodeInfo != null && showIntroCodeInfo.IsBoolean && (bool)showIntroCodeInfo)
        {
            // Sets _initEnvironmentIndex to the index of the first scene environment whose type
            // equals the intro sticker's first environment. It does nothing if the sticker, its
            // environments or the scene are missing.
            Action act_onShowIntroCode = () => {
                Debug.Log("[StickerbookScreen] Setting initial environment from IntroScreen sticker");
                if (Facades<StickerFacade>.Instance != null && Facades<StickerFacade>.Instance.HasIntroScreenStickerCode)
                {
                    string introCodeStickerId = Facades<StickerFacade>.Instance.IntroScreenStickerId;
                    StickerData stickerData = Facades<StickerFacade>.Instance.GetStickerData(introCodeStickerId);
                    if (stickerData != null && stickerData.environments != null && stickerData.environments.Count > 0)
                    {
                        if (scene != null && scene.environments != null)
                        {
                            _initEnvironmentIndex = Array.FindIndex(scene.environments, (StickerEnvironment env) => {
                                return env.type == stickerData.environments[0];
                            });
                        }
                    }

                }
            };

            // With loaded data the lookup runs now. Otherwise it is chained with += onto
            // _onReadyToShowActions, which OnScreenActivatedAndReadyToShow runs once and then
            // clears.
            if (Facades<StickerFacade>.Instance != null && Facades<StickerFacade>.Instance._pLoaded)
            {
                act_onShowIntroCode();
            }
            else
            {
                Debug.Log("[StickerbookScreen] Will set initial environment from IntroScreen sticker when ready to show");
                _onReadyToShowActions += act_onShowIntroCode;
            }

            // Makes the ready-to-show path open the intro sticker's animal info once.
            _isWantShowIntroScreenAnimalInfoOnInit = true;
        }

        // NOTE: This should be the last args processor in this method, there is an assumption that the initial environment index will not change after this method ends
        JsonData environmentIndex = screenArgs.TryGet("environmentIndex");
        // Out-of-range values fall back to 0. With 6 environments, 6 or -1 becomes 0 while 3 stays
        // 3; with no scene environments, any value becomes 0. An intro action queued above runs
        // later, at ready-to-show, and so can still set the index after this.
        if(environmentIndex != null && environmentIndex.IsInt)
        {
            _initEnvironmentIndex = (int)environmentIndex;
            int numEnvironments = 0;
            if(scene != null && scene.environments != null)
            {
                numEnvironments = scene.environments.Length;
            }
            if(_initEnvironmentIndex >= numEnvironments || _initEnvironmentIndex < 0)
            {
                _initEnvironmentIndex = 0;
            }
        }
    }

    /// <summary>
    /// Order matters here. Queued actions run before the index is copied to the scene, so their
    /// changes take effect. Popups are hidden before the intro animal info opens, so HideAllPopups
    /// does not close it. The code-input font is also resized to half the input area's height, e.g.
    /// 40 for an 80 px tall field.
    /// </summary>
    void OnScreenActivatedAndReadyToShow()
    {
        if (!_isInit)
        {
            // StartCoroutine runs Init up to its first yield right away, so scene.Init has already
            // run when the environment index is set below.
            StartCoroutine(Init());
        }

        // Run our actions that should be executed when this screen is ready to be actively shown, like setting coordinate systems.
        if(_onReadyToShowActions != null)
        {
            _onReadyToShowActions();
            // Cleared after running so each queued action fires only once.
            _onReadyToShowActions = null;
        }

        loadSpinner.visible = false;

        // Set the environment we requested when we were initializing, this is usually 0 unless a screen like StoreScreen wants a different environment to be active when this screen shows.
        scene.currEnvironmentIndex = _initEnvironmentIndex;
        // Set the scene title again so it's visible initially.
        scene.SetSceneTitle();

        HideAllPopups();

        // HACK: Ensure that we do not still have a popup open from previous session.
        if(PopupLayer.Instance != null)
        {
            PopupLayer.Instance.HidePopup();
        }

        //
        // Resize input area of code screen as window size has probably changed since init
        //
        guiSkin.FindStyle("CodeInput").fontSize = (int) (codeInputArea.screenBounds.height * 0.5f);

        // Check our intro screen rescue request
        if(_isWantShowIntroScreenAnimalInfoOnInit)
        {
            // Cleared before showing, so a later activation without the intro arg does not reopen
            // the info.
            _isWantShowIntroScreenAnimalInfoOnInit = false;
            ShowIntroScreenCodeAnimalInfo();
        }
    }

    /// <summary>
    /// Closes every popup type, the spinner and the fade. Hiding the code entry also clears
    /// stickerButtonEnteringCodeFor and codeEntered, and HideAnimalInfo reactivates the menu bar.
    /// </summary>
    void HideAllPopups()
    {
        SetNotEnoughCrystalsVisible(false);
        SetNotEnoughLevelVisible(false);
        SetEnterCodeVisible(false);
        SetTimedVisible(false);
        SetInvalidCodeVisible(false);
        HideAnimalInfo();
        loadSpinner.visible = false;
        popup_Fade.visible = false;
    }

    /// <summary>
    /// The fade is shown with the animal info, code entry and invalid-code popups, so it stands in
    /// for all three; PopupLayer's own popup is checked separately.
    /// </summary>
    public bool IsPopupDisplaying()
    {
        if(popup_Fade.visible || (PopupLayer.Instance != null && PopupLayer.Instance.IsPopupVisible))
        {
            return true;
        }

        return false;
    }

    #region actions

    /// <summary>
    /// The direction string goes to ContentScroll unchanged. This does nothing when there is no
    /// scene or current environment.
    /// </summary>
    void OnStickerScrollPressed(string direction)
    {
        if (scene == null || scene.currEnvironment == null)
            return;

        scene.currEnvironment.ContentScroll(direction);
    }

    void OnHutPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink("Hut");
    }
    void OnHelpPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink("Help");
    }

    void OnLogInPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink("Login");
    }

    /// <summary>
    /// Showing is skipped while another popup is up, but hiding always goes through.
    /// SetNotEnoughLevelVisible, SetTimedVisible and SetInvalidCodeVisible use the same guard.
    /// </summary>
    public void SetNotEnoughCrystalsVisible(bool value)
    {
        if (!value || !IsPopupDisplaying())
        {
            setPopUpVisible(value, LOCAL_KEY_PREFIX + LOCAL_KEY_INVALID_CRYSTALS);
        }
    }

    public void SetNotEnoughLevelVisible(bool value)
    {
        if (!value || !IsPopupDisplaying())
        {
            setPopUpVisible(value, LOCAL_KEY_PREFIX + LOCAL_KEY_INVALID_LEVEL);
        }
    }

    /// <summary>
    /// Has no popup guard. Before showing, the caller must set stickerButtonEnteringCodeFor,
    /// because its stickerData picks the hint: CodeHint when the code equals the Latin name,
    /// YowieHint otherwise.
    /// </summary>
    public void SetEnterCodeVisible (bool value)
    {
        popup_Fade.visible = value;
        popup_EnterCode.visible = value;
        // The input text is cleared on both show and hide, so a reopened popup starts empty.
        codeInputArea.input._pKeyboardText = "";

        if (value)
        {
            string key = stickerButtonEnteringCodeFor.stickerData.code == stickerButtonEnteringCodeFor.stickerData.latinName ?
                              LOCAL_KEY_HINT1 : LOCAL_KEY_HINT2;
            setLocalTextOnObject(codeHint, LOCAL_KEY_PREFIX + key);
        }
        else
        {
            // Hiding forgets the target button, so EnterCodeClicked must read it before calling
            // this with false.
            stickerButtonEnteringCodeFor = null;
            codeEntered = "";
        }
    }

    public void SetTimedVisible (bool value)
    {
        if (!value || !IsPopupDisplaying())
        {
            // Uses the same InvalidLevel key as SetNotEnoughLevelVisible, so both show the same
            // localised text.
            setPopUpVisible(value, LOCAL_KEY_PREFIX + LOCAL_KEY_INVALID_LEVEL);
        }
    }

    public void SetInvalidCodeVisible (bool value)
    {
        if (!value || !IsPopupDisplaying())
        {
            popup_Fade.visible = value;
            popup_CodeInvalid.visible = value;
            // The menu bar is disabled while the invalid-code popup shows and re-enabled when it
            // hides.
            MenuBar.Instance.isMenuActive = !value;
        }
    }

    /// <summary>
    /// The key is handed to PopupLayer for display. The menu bar is toggled even when PopupLayer is
    /// absent.
    /// </summary>
    private void setPopUpVisible(bool isVisible, string localKey = "")
    {
        if(PopupLayer.Instance != null)
        {
            if(isVisible)
            {
                PopupLayer.Instance.ShowPopup(localKey);
            }
            else
            {
                PopupLayer.Instance.HidePopup();
            }
        }
        MenuBar.Instance.isMenuActive = !isVisible;
    }

    /// <summary>
    /// LoadingScreen's static fields are set before following the link, so the loading screen loads
    /// the "Hub" level without an asset bundle and then moves to the "HubHUD" flow.
    /// </summary>
    public void StartGame()
    {
        LoadingScreen.assetBundle = false;
        LoadingScreen.levelName = "Hub";
        LoadingScreen.nextFlow = "HubHUD";
        Facades<FlowFacade>.Instance.FollowLink("LoadingScreen");
    }

    /// <summary>
    /// Shows the animal info for the intro screen sticker if applicable.
    /// </summary>
    public void ShowIntroScreenCodeAnimalInfo()
    {
        // Shows nothing unless the facade has a non-empty intro sticker id that resolves to
        // sticker data. The facade's IsIntroStickerNew decides the new-rescue title and the Yowie
        // message.
        if(Facades<StickerFacade>.Instance != null)
        {
            string introCodeStickerId = Facades<StickerFacade>.Instance.IntroScreenStickerId;
            if(introCodeStickerId != null && introCodeStickerId.Length > 0)
            {
                StickerData stickerData = Facades<StickerFacade>.Instance.GetStickerData(introCodeStickerId);

                if(stickerData != null)
                {
                    ShowAnimalInfo(stickerData, Facades<StickerFacade>.Instance.IsIntroStickerNew);
                }
            }
        }
    }

    /// <summary>
    /// Returns early while any popup shows, so popups never stack. The status text comes from the
    /// risk key, e.g. risk 3 reads "StickerbookScreen/Risk3", and its upper-case form fills the
    /// endangered label.
    /// </summary>
    public void ShowAnimalInfo(StickerData stickerData, bool isNewUnlock=false)
    {
        // Bail out if we are currently showing a popup.
        if(IsPopupDisplaying())
        {
            return;
        }

        MenuBar.Instance.isMenuActive = false;

        string statusText = Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_RISK + stickerData.risk);
        animalInfoName.guiText = stickerData.name;
        animalInfoLatin.guiText = stickerData.latinName;
        animalInfoEats.guiText = stickerData.food;
        animalInfoFound.guiText = stickerData.location;
        animalInfoConservation.guiText = stickerData.threat;
        animalInfoDescription.guiText = stickerData.description;
        animalInfoStatus.guiText = statusText;
        animalInfoEndangered.guiText = statusText.ToUpper();

        ChangeBannerColor(stickerData.risk);

        // A video URL takes priority: the movie streams into animalVideo and the image is hidden.
        // Without a URL, the texture comes from its pack; a missing pack or texture only logs a
        // warning, and the popup still opens.
        bool hasVideoUrl = !String.IsNullOrEmpty(stickerData.videoUrl);
        if (hasVideoUrl)
        {
            string url = stickerData.videoUrl;

            Debug.Log("Setting Streaming Video Movie Name: [" + url + "]");
            StreamingVideo.Instance.SetMovieName(url, url, onMovieReady, onMovieComplete);

            //Enable the streaming Video
            StreamingVideo.Instance.SetVisiblity(true);
            StreamingVideo.Instance.PlayMovie(1, animalVideo, FullScreenMovieControlMode.Full);
        }
        else
        {
            //We have not been supplied with a video so show the image
            TexturePack pack = TexturePackManager.GetPack(stickerData.texturePackName);
            if (pack == null)
            {
                Debug.LogWarning("Could not find pack " + (stickerData.texturePackName));
            }
            else if (!TexturePackManager.SetTexturePackOnObject(animalInfoImage, pack, stickerData.textureName))
            {
                Debug.LogWarning(("STICKER NOT SET! " + stickerData.name + " = " + stickerData.texturePackName + " : " + stickerData.textureName));
            }
        }

        //Show the appropriate popup visuals
        popup_Fade.visible = true;
        popup_AnimalInfo.visible = true;

        //Appropriately toggle Video/Image visibility
        animalInfoImage.visible = !hasVideoUrl;
        animalVideo.visible = hasVideoUrl;

        animalInfoNewRescueTitle.visible = isNewUnlock;

        // Each label is shown only when its field has text, e.g. an empty food string hides the
        // "eats" label.
        animalInfoLatinLabel.visible = stickerData.latinName.Length > 0;
        animalInfoEatsLabel.visible = stickerData.food.Length > 0;
        animalInfoFoundLabel.visible = stickerData.location.Length > 0;

        // Display Yowie only if this is a new unlock. Replaces the Hide Popup Button while Yowie is up.
        if (isNewUnlock &&
            GUIYowie.Instance != null &&
            _guiYowieClientId != 0)
        {

            // The localised text is used when localisation is available, otherwise the raw key.
            // The lambda matches the object named "AnimalInfoClose".
            string yowieMessage = "StickerbookScreen/NewStickerUnlocked";
            if (Facades<LocalisationFacade>.Instance != null)
            {
                yowieMessage = Facades<LocalisationFacade>.Instance.GetString(yowieMessage);
            }
            GUIYowie.Instance.ShowMessage(_guiYowieClientId, yowieMessage, false, null, (GUIEd_Object obj) => {
                return obj.name == "AnimalInfoClose";
            });
        }
    }

    void onMovieReady (StreamingVideo streamingVideo)
    {
        // Once the movie is ready, animalVideo is tinted opaque white and its image data is
        // rechecked.
        setColourOnGUIObject(animalVideo, new UnityEngine.Color(1, 1, 1, 1));
        animalVideo.CheckForImageData(true);
    }

    void onMovieComplete(StreamingVideo.MovieStopReason videoStopReason)
    {
        Debug.Log("StickerbookScreen: Movie Finished. Reason [" + videoStopReason + "]");
    }

    public void HideAnimalInfo()
    {
        MenuBar.Instance.isMenuActive = true;
        popup_Fade.visible = false;
        popup_AnimalInfo.visible = false;

        if (GUIYowie.Instance != null &&
            _guiYowieClientId != 0)
        {
            GUIYowie.Instance.HideMessage(_guiYowieClientId);
        }
    }

    /// <summary>
    /// Risk values 1 to 5 each pick a colour, and any other value gets the same colour as 5. All
    /// four corners get the same colour, giving a flat fill. Nothing changes if the banner has no
    /// image data.
    /// </summary>
    void ChangeBannerColor(int risk)
    {
        if (!animalInfoBannerColor.HasImageData())
            return;

        Color newColor = new Color();
        switch (risk)
        {
            case 1:
                newColor = new Color32(9, 174, 237, 255);
                break;
            case 2:
                newColor = new Color32(118, 193, 26, 255);
                break;
            case 3:
                newColor = new Color32(255, 186, 1, 255);
                break;
            case 4:
                newColor = new Color32(251, 89, 0, 255);
                break;
            case 5:
                newColor = new Color32(233, 0, 73, 255);
                break;
            default:
                newColor = new Color32(233, 0, 73, 255);
                break;
        }

        animalInfoBannerColor.topLeft = newColor;
        animalInfoBannerColor.topRight = newColor;
        animalInfoBannerColor.bottomLeft = newColor;
        animalInfoBannerColor.bottomRight = newColor;
    }

    void CodeTextFieldEntered()
    {
        enterCodeTitle.visible = false;
    }

    public void EnterCodeClicked()
    {
        // Captured first, because SetEnterCodeVisible(false) below clears
        // stickerButtonEnteringCodeFor.
        StickerData thisSticker = stickerButtonEnteringCodeFor.stickerData;
        bool successfullyEnteredCode = false;
        codeEntered = codeInputArea.input._pKeyboardText;

        // Case-insensitive match, so "ABC" matches "abc". On success the button shows unlocked and
        // the facade records ownership.
        if (codeEntered.ToLower() == stickerButtonEnteringCodeFor.stickerData.code.ToLower())
        {
            stickerButtonEnteringCodeFor.state = StickerData.State.UNLOCKED;
            StickerFacade.Instance.SetStickerOwned(stickerButtonEnteringCodeFor.stickerData.id, true);
            successfullyEnteredCode = true;
        }

        SetEnterCodeVisible(false);

        codeEntered = "";
        codeInputArea.input._pKeyboardText = "";    //to guarantee no default hint shown when reopening popup
        enterCodeTitle.visible = false;             //to guarantee our InputField never shows the hint

        if (successfullyEnteredCode)
        {
            Debug.Log("UNLOCKING STICKER: " + thisSticker.latinName);
            ShowAnimalInfo(thisSticker, true);
        }
        else
        {
            SetInvalidCodeVisible(true);
        }
    }

    #endregion

    #region Camera modifications (zoom, pan, )
    /// <summary>
    /// Mouse position relative to the screen centre; on a 1920 by 1080 screen, a pointer at (960,
    /// 540) gives (0, 0).
    /// </summary>
    public Vector3 mousePos { get { return Input.mousePosition - Vector3.right * Screen.width * 0.5f - Vector3.up * Screen.height * 0.5f; } }
    /// <summary>
    /// Chained through GUILayoutFacade's interactivity check. It only narrows the result: false
    /// stays false, and while a popup shows, true stays true only for objects under a popup.
    /// </summary>
    private void onIsObjectInteractive(GUIEd_Object obj, ref bool rollingResult)
    {
        if(rollingResult)
        {
            if(IsPopupDisplaying())
            {
                rollingResult = isChildOfPopup(obj);
            }
        }
    }

    /// <summary>
    /// Checks the animal info, invalid-code and enter-code popups, then PopupLayer. A null object
    /// gives false.
    /// </summary>
    private bool isChildOfPopup(GUIEd_Object obj)
    {
        if(obj != null)
        {
            if(popup_AnimalInfo != null && obj.gameObject.IsChildOf(popup_AnimalInfo.gameObject, true))
            {
                return true;
            }
            else if(popup_CodeInvalid != null && obj.gameObject.IsChildOf(popup_CodeInvalid.gameObject, true))
            {
                return true;
            }
            else if(popup_EnterCode != null && obj.gameObject.IsChildOf(popup_EnterCode.gameObject, true))
            {
                return true;
            }
            else if(PopupLayer.Instance != null && obj.gameObject.IsChildOf(PopupLayer.Instance.gameObject, true))
            {
                return true;
            }
        }

        return false;
    }

    #endregion
}
