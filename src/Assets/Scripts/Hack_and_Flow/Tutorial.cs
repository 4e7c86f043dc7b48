/*
 * Runs a guided scenario that reacts to flow location changes. Each location's JSON "tutorial"
 * block can replace the flag set, choose GUI objects to flash and listen to, highlight registered
 * meshes by name, show a message through GUIYowie with an optional button, and ask the tutorial to
 * stop. SetActive and the forced field only record a request. Update applies it through
 * _CheckActivate, which also holds off deactivation while a message is shown or pending, and then
 * flashes the registered GUI objects and updates the shared flash materials. Screen objects whose
 * GUI objects don't exist yet are resolved later through OnGUIObjectCreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

/// <summary>
/// Class to manage the scenario that guides the player through the hack and flow minigame
/// </summary>
public class Tutorial : MonoBehaviour, ILocationHandler
{
    /// <summary>
    /// Length of one full flash cycle in seconds. _UpdateGUIFlash shows the Over state for the
    /// first half and Leave for the second, so 0.5 gives 0.25 seconds each.
    /// </summary>
    private const float GUI_FLASH_PERIOD = 0.5f;  // Amount of time for gui elements to flash
	
	/// <summary>
	/// OnEnable sets this only when it is empty, and OnDisable clears it only when it is this
	/// object. A second enabled Tutorial therefore never replaces the first.
	/// </summary>
	private static Tutorial _instance;

    /// <summary>
    /// While true, _CheckActivate keeps the tutorial active whatever _isWantActive says, including
    /// after a "stop" request from location data.
    /// </summary>
    public bool _isForceActive;
    /// <summary>
    /// Requested state, set by SetActive or cleared by a "stop" entry. _CheckActivate compares it
    /// with _isActive every frame.
    /// </summary>
    private bool _isWantActive;
	private bool _isActive;
    /// <summary>
    /// True while a message waits for its screen to activate. It stops _CheckActivate from
    /// deactivating before that deferred message is shown. _ShowMessage and _HideMessage clear it.
    /// </summary>
    private bool _isMessagePending;

    /// <summary>
    /// Screen the current screen objects were registered from. Its onScreenDeactivated is
    /// subscribed while it is set, and it is null when nothing is registered.
    /// </summary>
    private GUIEd_Screen _currScreen;
    private List<ScreenObjectData> _screenObjects;
    private List<TutorialMesh> _meshes;
    private List<FlashMaterial> _flashMaterials;
    /// <summary>
    /// Flags from the latest location that had a tutorial block. Each such location clears them,
    /// and replaces them if it has "flags".
    /// </summary>
    private Dictionary<string, bool> _flags;

    /// <summary>
    /// Zero means no GUIYowie client. _Activate creates one only when this is zero, and _Deactivate
    /// passes it by ref to DestroyClient.
    /// </summary>
    private int _guiYowieClientId;

    /// <summary>
    /// One entry of a location's "enabledGui" list: the id, the resolved GUI object (null until it
    /// exists), the link followed when it is released, and the meshes highlighted for it.
    /// </summary>
    class ScreenObjectData
    {
        public string _objId;
        public GUIEd_Object _obj;
        public string _link;
        public TutorialMesh[] _meshes;

        /// <summary>
        /// Subscribes to the object's release input through SetGuiObj and applies the highlight
        /// state at once. _RegisterScreenObjects always passes true.
        /// </summary>
        public ScreenObjectData(Tutorial t, string objId, GUIEd_Object obj, string link, TutorialMesh[] meshes, bool isHighlightMeshes)
        {
            _objId = objId;
            SetGuiObj(obj, t);

            _link = link;

            _meshes = meshes;
            HighlightMeshes(isHighlightMeshes);
        }

        public void HighlightMeshes(bool isWantHighlight)
        {
            // The array is null when no mesh was named. Its slots are null when a name matched no
            // registered mesh.
            if (_meshes != null)
            {
                foreach (var mesh in _meshes)
                {
                    if (mesh != null)
                        mesh.IsHighlighted = isWantHighlight;
                }
            }
        }

        /// <summary>
        /// Moves the release callback from the old object's GUIEd_Input to the new one. Passing
        /// null detaches it, which _UnregisterScreenObjects relies on so dropped objects stop
        /// calling _OnGuiInput. Setting the same object again does nothing, so the callback is
        /// never added twice.
        /// </summary>
        public void SetGuiObj(GUIEd_Object obj, Tutorial t)
        {
            if (_obj != obj)
            {
                if (_obj != null)
                {
                    GUIEd_Input input = _obj.GetComponent<GUIEd_Input>();
                    if (input != null)
                        input.RemoveOnReleasedCallback(t._OnGuiInput);
                }

                _obj = obj;

                if (_obj != null)
                {
                    GUIEd_Input input = _obj.GetComponent<GUIEd_Input>();
                    if (input != null)
                        input.AddOnReleasedCallback(t._OnGuiInput);
                }
            }
        }
    }

    #region ILocationHandler implementation

    void ILocationHandler.ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
    {
        // Forwards the flow's location change. This runs only between _Activate and _Deactivate,
        // which add and remove this object as a location change target.
        _OnLocationChange(previous, ref current, linkName, linkData, currentLocationData);
    }

    int ILocationHandler.locationChangePriority
    {
        get { return -5; } // Set this up high to ensure that we can be contacted first (and more importantly before hackscreen)
    }

    #endregion // ILocationHandler implementation

    #region Public methods / properties

	public static Tutorial Instance { get { return _instance; } }

	public bool IsActive { get { return _isActive; } }


    /// <summary>
    /// Only records the request. The actual activation or deactivation happens in the next Update
    /// through _CheckActivate.
    /// </summary>
    public void SetActive(bool isWantActive)
    {
        Debug.Log("[Tutorial] SetActive( " + isWantActive + " )");
        _isWantActive = isWantActive;
    }

    public void RegisterMesh(TutorialMesh mesh)
    {
        _RegisterMesh(mesh);
    }

    public void UnregisterMesh(TutorialMesh mesh)
    {
        _UnregisterMesh(mesh);
    }

    public FlashMaterial GetFlashMaterial(Material sharedMaterial, Action<FlashMaterial> onNewFlashMaterial)
    {
        return _GetFlashMaterial(sharedMaterial, onNewFlashMaterial);
    }

    public bool IsFlagSet(string flagName)
    {
        return _IsFlagSet(flagName);
    }

    public void OnGUIObjectCreated(GUIEd_Object newGuiObj)
    {
        // Only objects on the screen the registration came from matter. For those, ids that were
        // missing at registration are tried again.
        if (newGuiObj != null && newGuiObj.screen == _currScreen)
        {
            _RefreshMissingScreenObjects();
        }
    }

    /// <summary>
    /// Follows the link only while active. Otherwise it logs a warning and the flow is left alone.
    /// </summary>
    public void AdvanceFlow(string linkName = "TutorialNext")
    {
        if (_isActive)
        {
            if (Facades<FlowFacade>.Instance != null)
                Facades<FlowFacade>.Instance.FollowLink(linkName);
        }
        else
        {
            Debug.LogWarning("[Tutorial] Cannot advance flow because tutorial is inactive");
        }
    }

    #endregion // Public methods / properties

    #region Internal methods

    /// <summary>
    /// The lists are created here, and every later method checks them for null. DontDestroyOnLoad
    /// keeps the tutorial and its registrations across scene loads.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _screenObjects = new List<ScreenObjectData>();
        _meshes = new List<TutorialMesh>();
        _flashMaterials = new List<FlashMaterial>();
        _flags = new Dictionary<string, bool>();
    }

    void OnEnable()
    {
        if (_instance == null)
            _instance = this;
    }

    void OnDisable()
    {
        if (_instance == this)
            _instance = null;
    }

    void Start()
    {}

    void Update()
    {
        _CheckActivate();
        _UpdateFlash();
    }

    /// <summary>
    /// Example: SetActive(false) while a message is on screen leaves _isActive true each frame. It
    /// turns false once the message is no longer shown and no deferred message is pending.
    /// </summary>
    private void _CheckActivate()
    {
        if (_isWantActive || _isForceActive)
        {
            if (!_isActive)
                _Activate();
        }
        else if (_isActive)
        {
            // A zero client id means no client exists, so it counts as no message shown.
            bool isMessageShown = (_guiYowieClientId != 0 && GUIYowie.Instance != null && GUIYowie.Instance.IsMessageShown(_guiYowieClientId));
            if (!isMessageShown && !_isMessagePending)
                _Deactivate();
        }
    }

    // Start the tutorial
    private void _Activate()
    {
        Debug.Log("[Tutorial] Activating");

        if (GUIYowie.Instance != null)
        {
            // Reuses an existing client id and creates one only when none is held.
            if (_guiYowieClientId == 0)
                _guiYowieClientId = GUIYowie.Instance.CreateClient();
        }

        if (Facades<FlowFacade>.Instance != null)
        {
            // Registering as a location change target makes the flow call _OnLocationChange. The
            // "Tutorial" flow condition is true for as long as the tutorial is active.
            Facades<FlowFacade>.Instance.AddLocationChangeTarget(this);
            Facades<FlowFacade>.Instance.SetFlowCondition("Tutorial", true);
        }

        _isActive = true;
    }

    // End the tutorial
    private void _Deactivate()
    {
        Debug.Log("[Tutorial] Deactivating");

        _isActive = false;

        // Hiding the message also clears the pending flag. Unregistering screen objects removes
        // their mesh highlights and input callbacks before the client is destroyed.
        _HideMessage();
        _HideYowie();
        _UnregisterScreenObjects();

        if (GUIYowie.Instance != null)
            GUIYowie.Instance.DestroyClient(ref _guiYowieClientId);

        if (Facades<FlowFacade>.Instance != null)
        {
            Facades<FlowFacade>.Instance.SetFlowCondition("Tutorial", false);
            Facades<FlowFacade>.Instance.RemoveLocationChangeTarget(this);
        }
    }

    private void _ShowYowie()
    {
        if (GUIYowie.Instance != null)
            GUIYowie.Instance.Activate(_guiYowieClientId);
    }

    private void _HideYowie()
    {
        if (GUIYowie.Instance != null)
            GUIYowie.Instance.Deactivate(_guiYowieClientId);
    }

    // Show a message on the yowie
    // NOTE: If we specify both messageButtonProxy and messageButtonLink, the proxy button is clicked first and then the link is followed.
    private void _ShowMessage(string message, bool isShowMessageButton, string messageButtonLink, string messageButtonProxyId)
    {
        // With a null message or no GUIYowie nothing is shown, but the pending flag is still
        // cleared below.
        if (GUIYowie.Instance != null && message != null)
        {
            _ShowYowie();

            GUIYowie.Instance.ShowMessage
            (
                _guiYowieClientId,
                message,
                isShowMessageButton,
                delegate()
                {
                    // If we have a proxy id...
                    if (messageButtonProxyId != null &&
                        messageButtonProxyId.Length > 0 &&
                        Facades<GUILayoutFacade>.Instance != null &&
                        Facades<GUILayoutFacade>.Instance.currentScreen != null)
                    {
                        // Find the gui object with that id
                        var obj = Facades<GUILayoutFacade>.Instance.currentScreen.FindGUIObject(messageButtonProxyId, false);

                        // If we found an object - and it's an input - simulate a click on the object
                        if (obj != null && obj.input != null)
                            obj.input.SimulateClick(false, false, false);
                    }

                    // If we have a link...
                    if (messageButtonLink != null && messageButtonLink.Length > 0 && Facades<FlowFacade>.Instance != null)
                    {
                        // Follow the link
                        Facades<FlowFacade>.Instance.FollowLink(messageButtonLink);
                    }
                },
                (GUIEd_Object obj) =>
                {
                    // Answers, for any GUI object, whether it belongs to the currently registered
                    // screen objects.
                    return _screenObjects != null && _screenObjects.Find((ScreenObjectData data) => data._obj == obj) != null;
                }
            );
        }

        // Cleared even when nothing was shown, so a deferred message can never block deactivation
        // for good.
        _isMessagePending = false;
    }

    private void _HideMessage()
    {
        if (GUIYowie.Instance != null)
            GUIYowie.Instance.HideMessage(_guiYowieClientId);

        _isMessagePending = false;
    }

    // This abstracts the process of registering our active objects from when they come from our own data (registration or refresing after GUI creation)
    private void _RegisterScreenObjects(JsonData objArray)
    {
        // Abort our registration if we're going to add new screen objects to our registry...
        _UnregisterScreenObjects();

        // The current screen is read at call time. When a location changes screen,
        // _OnLocationChange defers this call until the new screen activates, so it is the screen
        // read here.
        if (_screenObjects != null && Facades<GUILayoutFacade>.Instance != null)
        {
            // Remember where these objects have come from!
            _currScreen = Facades<GUILayoutFacade>.Instance.currentScreen;

            if (_currScreen != null)
            {
                // Make sure that we'll always deregister when the screen disappears
                _currScreen.onScreenDeactivated += _UnregisterScreenObjects;

                // Iterate all our json data objects
                int count = objArray.Count;
                for (var i = 0; i < count; ++i)
                {
                    JsonData objIdData = null;
                    JsonData linkData = null;
                    JsonData meshData = null;

                    // Each entry is either a string id or an object with optional "id", "link" and
                    // "mesh". Any other entry still adds a screen object with an empty id and no
                    // GUI object.
                    var currObj = objArray[i];
                    if (currObj != null)
                    {
                        // We can only have an id or an object
                        if (currObj.IsString)
                            objIdData = currObj;
                        else if (currObj.IsObject)
                        {
                            // Objects can have an id, link, and mesh
                            objIdData = currObj.TryGet("id");
                            linkData = currObj.TryGet("link");
                            meshData = currObj.TryGet("mesh");
                        }
                    }

                    // If we have an id - try to find the object (it may come into existance later)
                    string objId = string.Empty;
                    GUIEd_Object obj = null;
                    // An id not found yet is kept with a null object. _RefreshMissingScreenObjects
                    // resolves it when OnGUIObjectCreated reports a new object on this screen.
                    if (objIdData != null && objIdData.IsString)
                    {
                        objId = (string)objIdData;
                        obj = _currScreen.FindGUIObject(objId, false);
                        if (obj == null)
                            Debug.Log("[Tutorial] GUI object \"" + (string)objIdData + "\" does not exist...yet!");
                    }

                    // A non-string link is treated as no link, so releasing the object only
                    // removes its highlights.
                    string link = ((linkData != null && linkData.IsString) ? (string)linkData : null);

                    TutorialMesh[] screenObjMeshes = null;
                    if (meshData != null && _meshes != null)
                    {
                        if (meshData.IsString)
                        {
                            // Matches a registered mesh by GameObject name. An unknown name gives
                            // a one-slot array holding null, which HighlightMeshes skips.
                            screenObjMeshes = new TutorialMesh[] { _meshes.Find((TutorialMesh mesh) => mesh.name == (string)(meshData)) };
                        }
                        else if (meshData.IsArray)
                        {
                            int meshDataCount = meshData.Count;
                            // The array has one slot per JSON element. Non-string elements or
                            // unknown names leave their slot null.
                            screenObjMeshes = new TutorialMesh[meshDataCount];

                            for (int iMeshData = 0; iMeshData < meshDataCount; ++iMeshData)
                            {
                                if (meshData[iMeshData] != null && meshData[iMeshData].IsString)
                                    screenObjMeshes[iMeshData] = _meshes.Find((TutorialMesh mesh) => mesh.name == (string)(meshData[iMeshData]));
                            }
                        }
                    }

                    // An entry is added for every element, even one with no id, no link or no
                    // meshes. Its meshes are highlighted straight away.
                    _screenObjects.Add(new ScreenObjectData(this, objId, obj, link, screenObjMeshes, true));
                }
            }
        }
    }

    /// <summary>
    /// Also subscribed to the screen's onScreenDeactivated, so leaving the screen drops every
    /// registration. It unsubscribes itself before forgetting the screen, so the handler never
    /// stays attached to an old screen.
    /// </summary>
    private void _UnregisterScreenObjects()
    {
        // Clear our registry
        if (_screenObjects != null)
        {
            foreach (var objData in _screenObjects)
            {
                if (objData != null)
                {
                    objData.HighlightMeshes(false);
                    objData.SetGuiObj(null, this);
                }
            }

            // The list is cleared only after every entry has removed its highlight and input
            // callback.
            _screenObjects.Clear();
        }

        // Stop listening for this screen going away...
        if (_currScreen != null)
        {
            _currScreen.onScreenDeactivated -= _UnregisterScreenObjects;
            _currScreen = null;
        }
    }

    private void _RefreshMissingScreenObjects()
    {
        if (_screenObjects != null && _currScreen != null)
        {
            // Go through all our waiting screen objects...
            foreach (var objData in _screenObjects)
            {
                // We only care about the ones that don't have resolved game objects and those that specify an id...
                if (objData._obj == null && objData._objId != null && objData._objId.Length > 0)
                {
                    // Only entries with a non-empty id and no object yet are looked up. Resolved
                    // entries keep their current object.
                    var obj = _currScreen.FindGUIObject(objData._objId, false);
                    if (obj != null)
                        objData.SetGuiObj(obj, this);
                }
            }
        }
    }

    private void _RegisterMesh(TutorialMesh mesh)
    {
        // A mesh already in the list is not added again.
        if (_meshes != null && !_meshes.Contains(mesh))
        {
            _meshes.Add(mesh);
        }
    }

    private void _UnregisterMesh(TutorialMesh mesh)
    {
        if (_meshes != null)
        {
            // Removes every copy of the mesh, not just the first.
            while (_meshes.Contains(mesh))
                _meshes.Remove(mesh);
        }
    }

    /// <summary>
    /// Runs on release of any registered GUI object. Matching entries lose their mesh highlights,
    /// and the first matching entry with a link follows it and ends the loop. Matching entries
    /// after it keep their highlights.
    /// </summary>
    private void _OnGuiInput(GUIEd_Object inputObj)
    {
        Debug.Log("[Tutorial] Input from " + inputObj.name);

        if (_screenObjects != null)
        {
            foreach (var objData in _screenObjects)
            {
                if (objData != null && objData._obj == inputObj)
                {
                    objData.HighlightMeshes(false);

                    // If we have a link - follow it
                    if (objData._link != null && objData._link.Length > 0 && Facades<FlowFacade>.Instance != null)
                    {
                        Facades<FlowFacade>.Instance.FollowLink(objData._link);
                        break;
                    }
                }
            }
        }
    }

    // Called when the flow locator has changed location
    private void _OnLocationChange(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
    {
        // A null location data leaves everything as it was.
        if (currentLocationData != null)
        {
            var tutorialData = currentLocationData.TryGet("tutorial");
            // Without a "tutorial" block (else branch) only the yowie is hidden. Flags, screen
            // objects and pending state stay as they were.
            if (tutorialData != null)
            {
                // Handle setting flags
                var flagsData = tutorialData.TryGet("flags");
                // A location with a tutorial block but no "flags" clears every flag. One with
                // "flags" replaces the whole set.
                if (flagsData != null)
                    _RegisterFlags(flagsData);
                else
                    _UnregisterFlags();

                // Check whether we need to stop ourselves
                bool isWantStop = false;
                var tutorialStopData = tutorialData.TryGet("stop");
                if (tutorialStopData != null && tutorialStopData.IsBoolean)
                    isWantStop = (bool)tutorialStopData;

                // screenChanged becomes true only when the location names a screen and the layout
                // facade's current screen is null or named differently. Without the facade it
                // stays false.
                bool screenChanged = false;
                string screenName = null;
                
                var screenData = currentLocationData.TryGet("screen");
                if (screenData != null && screenData.IsString)
                {
                    screenName = (string)screenData;
                    if (Facades<GUILayoutFacade>.Instance != null)
                    {
                        if (Facades<GUILayoutFacade>.Instance.currentScreen == null || Facades<GUILayoutFacade>.Instance.currentScreen.name != screenName)
                            screenChanged = true;
                    }
                }

                // Handle highlighting GUI objects
                var enabledGuiData = tutorialData.TryGet("enabledGui");
                // Missing or non-array "enabledGui" unregisters every screen object and removes
                // its highlights.
                if (enabledGuiData != null && enabledGuiData.IsArray)
                {
                    // Do our registration later on when the next screen activates...
                    if (screenChanged)
                    {
                        // A one-shot handler registers the objects when the named screen
                        // activates, then removes itself. If the screen is not found, the earlier
                        // registration stays in place.
                        var screen = Facades<GUILayoutFacade>.Instance.GetScreen(screenName);
                        if (screen != null)
                        {
                            // Declared as null first so the delegate body can refer to itself when
                            // unsubscribing.
                            Action<JsonData, string, JsonData> onScreenActivated = null;
                            onScreenActivated = delegate(JsonData locData, string link, JsonData linkData2)
                            {
                                _RegisterScreenObjects(enabledGuiData);
                                screen.onScreenActivated -= onScreenActivated;
                            };

                            screen.onScreenActivated += onScreenActivated;
                        }
                    }
                    else
                    {
                        _RegisterScreenObjects(enabledGuiData);
                    }
                }
                else
                {
                    _UnregisterScreenObjects();
                }

                // Handle illustrating messages, clickable or not
                var messageData = tutorialData.TryGet("message");
                if (messageData != null && messageData.IsString)
                {
                    string message = (string)messageData;

                    if (Facades<LocalisationFacade>.Instance != null)
                    {
                        // Looks up the key with a "Tutorial/" prefix, so "Intro" is looked up as
                        // "Tutorial/Intro". A null or empty result logs a warning and leaves the
                        // raw key as the message text.
                        var localisedMessage = Facades<LocalisationFacade>.Instance.GetString("Tutorial/" + message);
                        if (localisedMessage != null && localisedMessage.Length > 0)
                            message = localisedMessage;
                        else
                            Debug.LogWarning("[Tutorial] Failed to find localisation key: " + message);
                    }

                    // The button shows when "messageButtonShow" is true, or whenever a link or
                    // proxy is given, which forces it on.
                    bool messageButtonShow = false;
                    var messageButtonShowData = tutorialData.TryGet("messageButtonShow");
                    if (messageButtonShowData != null && messageButtonShowData.IsBoolean)
                        messageButtonShow = (bool)messageButtonShowData;

                    string messageButtonLink = null;
                    var messageButtonLinkData = tutorialData.TryGet("messageButtonLink");
                    if (messageButtonLinkData != null && messageButtonLinkData.IsString)
                    {
                        messageButtonLink = (string)messageButtonLinkData;
                        messageButtonShow = true;
                    }

                    string messageButtonProxy = null;
                    var messageButtonProxyData = tutorialData.TryGet("messageButtonProxy");
                    if (messageButtonProxyData != null && messageButtonProxyData.IsString)
                    {
                        messageButtonProxy = (string)messageButtonProxyData;
                        messageButtonShow = true;
                    }

                    // If the screen changed don't show the message until the screen is shown
                    if (screenChanged)
                    {
                        // Uses the same one-shot pattern as the GUI registration. The pending flag
                        // keeps the tutorial active until _ShowMessage runs. If the screen is not
                        // found, the message is never shown and the flag stays false.
                        var screen = Facades<GUILayoutFacade>.Instance.GetScreen(screenName);
                        if (screen != null)
                        {
                            // Prevent marking ourselves as unused until we've shown the message...
                            _isMessagePending = true;

                            Action<JsonData, string, JsonData> onScreenActivated = null;
                            onScreenActivated = delegate(JsonData locData, string link, JsonData linkData2)
                            {
                                _ShowMessage(message, messageButtonShow, messageButtonLink, messageButtonProxy);
                                screen.onScreenActivated -= onScreenActivated;
                            };

                            screen.onScreenActivated += onScreenActivated;
                        }
                    }
                    else
                    {
                        _ShowMessage(message, messageButtonShow, messageButtonLink, messageButtonProxy);
                    }
                }
                else
                {
                    // No string message hides the yowie only. GUIYowie's HideMessage is not called
                    // here.
                    _HideYowie();
                }

                // Check whether we must stop ourselves
                if (isWantStop)
                {
                    Debug.Log("[Tutorial] Request stop");
                    // Only clears the request. _CheckActivate deactivates later, once no message
                    // is shown or pending, and _isForceActive overrides it.
                    _isWantActive = false;
                }
            }
            else
            {
                _HideYowie();
            }
        }
    }

    // Get a flash material
    // NOTE: Pass null for 'sharedMaterial' to do default
    // NOTE: 'sharedMaterial' should _not_ be changed as we use shared material to compare with previous materials
    private FlashMaterial _GetFlashMaterial(Material sharedMaterial, Action<FlashMaterial> onNewFlashMaterial)
    {
        // With a null shared material nothing is looked up, and this returns null.
        FlashMaterial flashMat = null;

        // If we have a list...
        if (_flashMaterials != null && sharedMaterial != null)
        {
            // Look for a material with a matching shared material
            flashMat = _flashMaterials.Find((FlashMaterial m) => { return (m.SharedMaterial == sharedMaterial); });

            // If we didn't find one, create one and notify of its creation
            if (flashMat == null)
            {
                // There is one FlashMaterial per distinct shared material, so meshes sharing a
                // material share one flash. The callback configures it only when it is created, so
                // later callers' settings are not applied.
                flashMat = new FlashMaterial(sharedMaterial);
                if (flashMat != null && flashMat.ClonedMaterial != null)
                {
                    // Prefixes the clone's name with its two-digit index. With two materials
                    // already listed, a clone named "Map" becomes "Clone02_Map".
                    flashMat.ClonedMaterial.name = "Clone" + _flashMaterials.Count.ToString("D2") + "_" + flashMat.ClonedMaterial.name;
                    _flashMaterials.Add(flashMat);

                    if (onNewFlashMaterial != null)
                        onNewFlashMaterial(flashMat);
                }
            }
        }

        return flashMat;
    }

    private void _UpdateFlash()
    {
        // Uses the same message check as _CheckActivate, so a zero client id means no button
        // flash.
        bool isMessageShown = (_guiYowieClientId != 0 && GUIYowie.Instance != null && GUIYowie.Instance.IsMessageShown(_guiYowieClientId));

        // If we have a message button...
        if (isMessageShown && GUIYowie.Instance.IsMessageButtonShown)
        {
            // Flash that button
            _UpdateGUIFlash(GUIYowie.Instance.MessageButtonGui);
        }

        // If we have screen objects...
        if (_screenObjects != null)
        {
            // Entries without a resolved object pass null, which _UpdateGUIFlash ignores.
            foreach (var objData in _screenObjects)
            {
                // Flash that object
                _UpdateGUIFlash(objData._obj);
            }
        }

        // If we have flashing materials...
        if (_flashMaterials != null)
        {
            // Every flash material is updated each frame, whether or not any mesh is highlighted.
            foreach (var flashMat in _flashMaterials)
            {
                // Call update for each one
                flashMat.Update();
            }
        }
    }

    private void _UpdateGUIFlash(GUIEd_Object obj)
    {
        // Flashes only inputs whose state is Leave, so an object the pointer is over or pressing
        // keeps its normal look.
        if (obj != null && obj.input != null && obj.input.state == GUIEd_Input.ButtonState.Leave)
        {
            // Phase from 0 to 1 within the period. At Time.time 1.1: 1.1 % 0.5 = 0.1, divided by
            // 0.5 gives 0.2, so Over is shown. At 1.3 the phase is 0.6, so Leave is shown.
            float t = Time.time % GUI_FLASH_PERIOD / GUI_FLASH_PERIOD;
            if (t < 0.5f)
            {
                obj.input.SetAppearanceState(GUIEd_Input.ButtonState.Over, null);
            }
            else
            {
                obj.input.SetAppearanceState(GUIEd_Input.ButtonState.Leave, null);
            }
        }
    }

    // Register a set of flags
    private void _RegisterFlags(JsonData flagsData)
    {
        // Unregister all our previous flags
        _UnregisterFlags();

        // A non-array value leaves the flags empty after the clear above.
        if (flagsData != null && flagsData.IsArray)
        {
            int count = flagsData.Count;
            for (int i = 0; i < count; ++i)
            {
                JsonData flag = flagsData[i];
                if (flag != null)
                {
                    if (flag.IsString)
                    {
                        // If it's a string we'll just set it to true
                        _SetFlag((string)flag, true);
                    }
                    else if (flag.IsObject)
                    {
                        // If it's an object, we'll look for name and value fields
                        JsonData nameData = flag.TryGet("name");
                        JsonData valueData = flag.TryGet("value");
                        // Object entries need a string name and a boolean value, or they are
                        // skipped. String entries set their flag to true, and later entries with
                        // the same name overwrite earlier ones.
                        if (nameData != null && nameData.IsString && valueData != null && valueData.IsBoolean)
                            _SetFlag((string)nameData, (bool)valueData);
                    }
                }
            }
        }
    }

    // Wipe our flag dictionary
    private void _UnregisterFlags()
    {
        if (_flags != null)
            _flags.Clear();
    }

    // Set a particular flag
    private void _SetFlag(string flagName, bool flagValue)
    {
        // Null or empty names are ignored.
        if (_flags != null && flagName != null && flagName.Length > 0)
        {
            Debug.Log("[Tutorial] Setting flag \"" + flagName + "\" to \"" + flagValue.ToString() + "\"");
            _flags[flagName] = flagValue;
        }
    }

    // Handle the query of a flag value
    private bool _IsFlagSet(string flagName)
    {
        // Unknown flags, flags set to false and null or empty names all return false.
        return (_flags != null && flagName != null && flagName.Length > 0 && _flags.ContainsKey(flagName) && _flags[flagName] == true);
    }

    #endregion // Internal methods
}
