/*
 * Runs a persistent on-screen character shared by several callers through integer client ids.
 * Callers only set flags on their ClientData; each Update folds those wishes together, activating
 * while any client wants it and the scene allows, easing the character between off-screen and
 * on-screen marker poses, and showing the highest-priority message only once the character has
 * fully arrived. While a message is up, input to other screens is filtered through the layout
 * facade. A built-in self client shows messages from "guiYowie" location data when the flow
 * changes location.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using GameDefines;

public class GUIYowie : MonoBehaviour, ILocationHandler
{
	/// <summary>
	/// Zero marks "no client": _CreateClient fails with it, and _currMessageClientId and
	/// _selfClientId start at it, so real ids begin at FIRST_VALID_CLIENT_ID.
	/// </summary>
	public const int		INVALID_CLIENT_ID				= 0;
	private const int		FIRST_VALID_CLIENT_ID			= 1;
	
	
	/// <summary>
	/// Set by the first instance to be enabled; a later instance leaves it alone, and OnDisable
	/// clears it only on the instance stored.
	/// </summary>
	private static GUIYowie _instance;
	
	/// <summary>
	/// Inspector table; _CreateYowie uses the first entry whose _name matches and applies _scale on
	/// all three axes.
	/// </summary>
	[System.Serializable]
	public class YowiePrefabPair
	{
		public GameDefines.YOWIE	_name;
		public GameObject			_prefab;
		public float				_scale;
	}
	public YowiePrefabPair[]		_yowiePrefabs;
	
	public Camera					_yowieCamera;
	public MeshRenderer				_grassMesh;
	public Transform				_yowieOffScreenMarker;
	public Transform				_yowieOnScreenMarker;
	public Easing.EaseType			_yowieEaseOnType;
	public float					_yowieEaseOnDuration;
	public Easing.EaseType			_yowieEaseOffType;
	public float					_yowieEaseOffDuration;
	
	/// <summary>
	/// When set, _CheckActivate activates regardless of client wishes or scene and never starts a
	/// deactivation.
	/// </summary>
	public bool						_isForceActive;
	/// <summary>
	/// One-shot: the next update snaps the character to its current eased pose and clears the flag.
	/// </summary>
	public bool						_isForceRefreshYowiePos;
	
	
	/// <summary>
	/// Recomputed every frame as whether any client wants activity. During the exit ease _isActive
	/// is false while _isDeactivating stays true until the character is fully off-screen.
	/// </summary>
	private bool					_isWantActive;
	private bool					_isActive;
	private bool					_isDeactivating;
	
	//
	// Yowie
	//
	private GameObject				_yowieGob;

	//
	// Screens
	//
	private GUIYowieLayer			_screenLayer;
	
	//
	// Yowie positioning and animation
	//
	private bool					_isWantYowieOnScreen;
	/// <summary>
	/// Captured once in Awake from the markers; moving the markers afterwards has no effect.
	/// </summary>
	private Vector3					_yowieOffScreenPos;
	private Vector3					_yowieOnScreenPos;
	private Quaternion				_yowieOffScreenRot;
	private Quaternion				_yowieOnScreenRot;
	/// <summary>
	/// Seconds into the current ease, kept at or below that direction's duration; reaching the
	/// duration means the ease has finished.
	/// </summary>
	private float					_yowieEaseTime;
	
	//
	// Message
	//
	private bool					_isWantMessage;
	/// <summary>
	/// These message fields mirror the chosen client and are copied in _SetCurrentMessageClient;
	/// _isNewMessage asks _UpdateMessage to re-show even when a message is already visible.
	/// </summary>
	private bool					_isNewMessage;
	private string					_message;
	private bool					_isShowMessageButton;
	private System.Action			_onMessageButtonClicked;
	
	//
	// Screen blocking
	//
	private bool					_isBlockingScreenInput;
	/// <summary>
	/// While a message is shown, decides whether an object on another screen stays interactive;
	/// null blocks them all.
	/// </summary>
	private System.Func<GUIEd_Object, bool>
									_otherGUIFilter;
	
	
	
	private class ClientData
	{
		public int			_clientId;
		public bool			_isWantActive;
		/// <summary>
		/// Marks activity turned on implicitly by a message, so hiding the message also turns it
		/// off; an explicit Activate clears it.
		/// </summary>
		public bool			_isAutoActive;
		
		public bool			_isWantMessage;
		public bool			_isNewMessage;
		public int			_messagePriority;
		public string		_message;
		public bool			_isShowMessageButton;
		public System.Action
							_onMessageButtonClicked;
		public System.Func<GUIEd_Object, bool>
							_otherGUIFilter;
		
		public ClientData(int clientId)
		{
			_clientId = clientId;
		}
		
		/// <summary>
		/// Write-only. Example: a client that never called Activate shows a message, so want-active
		/// and auto-active both become true; hiding it sets both false. Had it called Activate
		/// first, auto-active is false and hiding leaves it active.
		/// </summary>
		public bool _setWantMessage
		{
			set
			{
				_isWantMessage = value;
				if (_isWantMessage)
				{
					if (!_isWantActive)
					{
						_isWantActive = _isAutoActive = true;
					}
				}
				else
				{
					if (_isWantActive && _isAutoActive)
					{
						_isWantActive = _isAutoActive = false;
					}
				}
			}
		}
	}
	private Dictionary<int, ClientData>
					_clientMap;
	/// <summary>
	/// Client whose message fields are mirrored; zero when none is chosen.
	/// </summary>
	private int		_currMessageClientId;
	private int		_selfClientId;
	
	
	#region Location data
	/// <summary>
	/// Per-location visit count used by the "once" option; cleared on sign-out.
	/// </summary>
	private class LocationData
	{
		public string	_name;
		public int		_numVisits;
		
		public LocationData(string name)
		{
			_name		= name;
			_numVisits	= 0;
		}
	}
	private Dictionary<string, LocationData> _locations;
	#endregion
	
	
	
	#region ILocationHandler
	void ILocationHandler.ChangeLocation(string previous, ref string current, string linkName, LitJson.JsonData linkData, LitJson.JsonData currentLocationData)
	{
		_OnLocationChange(previous, ref current, linkName, linkData, currentLocationData);
	}
	int ILocationHandler.locationChangePriority { get { return -6; } }
	#endregion
	
	
	
	//
	// Singleton access
	//
	public static GUIYowie Instance					{ get { return _instance; } }
	
	//
	// Properties
	//
	public bool IsYowieCreated						{ get { return _yowieGob != null; } }
	/// <summary>
	/// While unset, showing or hiding the layer and message does nothing and no message counts as
	/// shown.
	/// </summary>
	public GUIYowieLayer ScreenLayer				{ set { _screenLayer = value; } }
	
	public bool IsActive							{ get { return _isActive; } }
	public bool IsAnyMessageShown					{ get { return _pIsMessageShown; } }
	public bool IsMessageButtonShown				{ get { return _isShowMessageButton; } }
	
	public GUIEd_Object MessageButtonGui			{ get { return _screenLayer != null? _screenLayer._messageButtonGui : null; } }
	
	/// <summary>
	/// Activation is allowed in any scene other than the three named ones, and in those only once
	/// light probes are loaded with a count above zero, since &amp;&amp; binds tighter than ||.
	/// </summary>
	private bool _pIsAllowedToActivate				{ get {
		return (Application.loadedLevelName != "Combined_Hub_Scenes" && Application.loadedLevelName != "Main" && Application.loadedLevelName != "Loading" || LightmapSettings.lightProbes != null && LightmapSettings.lightProbes.count > 0);
	}}
	private Easing.EaseType _pYowieEaseType			{ get { return _isWantYowieOnScreen? _yowieEaseOnType : _yowieEaseOffType; } }
	private float _pYowieEaseDuration				{ get { return _isWantYowieOnScreen? _yowieEaseOnDuration : _yowieEaseOffDuration; } }
	/// <summary>
	/// A zero duration counts as finished at once, so the move is instant.
	/// </summary>
	private bool _pIsYowieEaseFinished				{ get { return _yowieEaseTime >= _pYowieEaseDuration; } }
	/// <summary>
	/// Both this and _pIsYowieOffScreen are false mid-ease.
	/// </summary>
	private bool _pIsYowieOnScreen					{ get { return _isWantYowieOnScreen && _pIsYowieEaseFinished; } }
	private bool _pIsYowieOffScreen					{ get { return !_isWantYowieOnScreen && _pIsYowieEaseFinished; } }
	private bool _pIsMessageShown					{ get { return _screenLayer != null && _screenLayer.pIsMessageShown; } }
	
	
	
	//
	// Init/Update
	//
	void Awake()
	{
		// Survives scene loads, which is why _pIsAllowedToActivate re-checks the current scene
		// every frame.
		DontDestroyOnLoad(gameObject);
		
		_clientMap = new Dictionary<int, ClientData>();
		_locations = new Dictionary<string, LocationData>();
		
		// Camera and grass stay hidden until _Activate.
		_SetElementsEnabled(false);
		if (_yowieOffScreenMarker != null)
		{
			_yowieOffScreenPos = _yowieOffScreenMarker.position;
			_yowieOffScreenRot = _yowieOffScreenMarker.rotation;
		}
		if (_yowieOnScreenMarker != null)
		{
			_yowieOnScreenPos = _yowieOnScreenMarker.position;
			_yowieOnScreenRot = _yowieOnScreenMarker.rotation;
		}
	}
	
	/// <summary>
	/// The self client is created on every enable and destroyed on every disable, so its id can
	/// change between enables.
	/// </summary>
	void OnEnable()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		_CreateSelfClient();
	}
	void OnDisable()
	{
		// Hides the message first so input blocking is undone before the self client goes.
		_HideMessage();
		_DestroySelfClient();
		if (_instance == this)
		{
			_instance = null;
		}
	}
	
	void Start()
	{
		// Snaps the character off-screen with no ease so it starts hidden.
		_FastDeactivate();
	}

	void Update()
	{
		_OnUpdate(Time.deltaTime);
	}
	
	
	
	//
	// Creation
	//
	public void CreateRandomYowie()
	{
		// Picks uniformly among all enum values; the integer Random.Range excludes its upper
		// bound.
		var values = System.Enum.GetValues(typeof(GameDefines.YOWIE));
		int randIndex = UnityEngine.Random.Range(0, values.Length);
		_CreateYowie((GameDefines.YOWIE) values.GetValue(randIndex));
	}
	public void OnRangerYowieChanged()
	{
		if (Ranger.Instance != null)
		{
			_CreateYowie(Ranger.Instance.Yowie);
		}
	}
	
	//
	// Client management
	//
	public int CreateClient()
	{
		// Fails only when _clientMap is null, that is before Awake has run.
		int clientId = _CreateClient();
		if (clientId != INVALID_CLIENT_ID)
		{
			Debug.Log("[GUIYowie] Client " + clientId + " created");
		}
		else
		{
			Debug.LogWarning("[GUIYowie] Failed to create new client");
		}
		return clientId;
	}
	
	/// <summary>
	/// Higher priority wins the message slot in _ChooseMessageClient; an unknown id is ignored.
	/// </summary>
	public void SetClientPriority(int clientId, int priority)
	{
		if (_clientMap != null)
		{
			foreach (var data in _clientMap.Values)
			{
				if (data != null && data._clientId == clientId)
				{
					data._messagePriority = priority;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Resets the caller's id to zero so it can't be reused; an unknown id is ignored. A message
	/// the client was showing drops out on the next update because the client is no longer in the
	/// map.
	/// </summary>
	public void DestroyClient(ref int clientId)
	{
		Debug.Log("[GUIYowie] Destroying client " + clientId);
		_DestroyClient(clientId);
		clientId = INVALID_CLIENT_ID;
	}
	
	/// <summary>
	/// Explicit activation clears the auto flag so a later HideMessage won't deactivate.
	/// </summary>
	public void Activate(int clientId)
	{
		Debug.Log("[GUIYowie] Activate from client " + clientId);
		if (_clientMap != null && _clientMap.ContainsKey(clientId) && _clientMap[clientId] != null)
		{
			_clientMap[clientId]._isWantActive = true;
			_clientMap[clientId]._isAutoActive = false;
		}
		else
		{
			Debug.LogWarning("[GUIYowie] Bad client ID: " + clientId);
		}
	}
	public void Deactivate(int clientId)
	{
		Debug.Log("[GUIYowie] Deactivate from client " + clientId);
		if (_clientMap != null && _clientMap.ContainsKey(clientId) && _clientMap[clientId] != null)
		{
			_clientMap[clientId]._isWantActive = _clientMap[clientId]._isAutoActive = false;
		}
		else
		{
			Debug.LogWarning("[GUIYowie] Bad client ID: " + clientId);
		}
	}
	
	/// <summary>
	/// Takes effect on a later update. Setting _isNewMessage makes the text re-display even if this
	/// client's previous message is already up.
	/// </summary>
	public void ShowMessage(int clientId, string message, bool isShowButton = true, System.Action onButtonClicked = null, System.Func<GUIEd_Object, bool> otherGUIFilter = null)
	{
		Debug.Log("[GUIYowie] Show message from client " + clientId);
		if (_clientMap != null && _clientMap.ContainsKey(clientId) && _clientMap[clientId] != null)
		{
			_clientMap[clientId]._message = message;
			_clientMap[clientId]._isShowMessageButton = isShowButton;
			_clientMap[clientId]._onMessageButtonClicked = onButtonClicked;
			_clientMap[clientId]._otherGUIFilter = otherGUIFilter;
			
			_clientMap[clientId]._setWantMessage = true;
			_clientMap[clientId]._isNewMessage = true;
		}
		else
		{
			Debug.LogWarning("[GUIYowie] Bad client ID: " + clientId);
		}
	}
	
	/// <summary>
	/// Also removes the client's activity request if it came only from a message.
	/// </summary>
	public void HideMessage(int clientId)
	{
		Debug.Log("[GUIYowie] Hide message from client " + clientId);
		if (_clientMap != null && _clientMap.ContainsKey(clientId) && _clientMap[clientId] != null)
		{
			_clientMap[clientId]._setWantMessage = false;
		}
		else
		{
			Debug.LogWarning("[GUIYowie] Bad client ID: " + clientId);
		}
	}
	
	/// <summary>
	/// True only for the current message client, either while a message is on the layer or while
	/// its message is still pending, such as during the ease in.
	/// </summary>
	public bool IsMessageShown(int clientId)
	{
		return (_currMessageClientId == clientId && (_pIsMessageShown || (_clientMap != null && _clientMap.ContainsKey(clientId) && _clientMap[clientId] != null && _clientMap[clientId]._isWantMessage)));
	}
	
	
	// ******************** AUTH CALLS ***********************
	
	public void OnSignOut() {
		// Clears visit counts so "once" messages can show again.
		resetLocationData();
	}
	
	// *************** ******************* ***********************
	
	//
	// Internal management
	//
	private void _SetElementsEnabled(bool isWantEnabled)
	{
		if (_yowieCamera != null)
		{
			_yowieCamera.enabled = isWantEnabled;
		}
		if (_grassMesh != null)
		{
			_grassMesh.enabled = isWantEnabled;
		}
	}
	
	/// <summary>
	/// Replaces any existing character and puts the instance and all its children on the GUI3D
	/// layer. Its pose is only set by _RefreshYowiePos, at the next ease step or forced refresh.
	/// </summary>
	private void _CreateYowie(GameDefines.YOWIE yowieName)
	{
		_DestroyYowie();
		if (_yowiePrefabs != null)
		{
			YowiePrefabPair pair = System.Array.Find(_yowiePrefabs, p => p._name == yowieName);
			if (pair != null && pair._prefab != null)
			{
				_yowieGob = Instantiate(pair._prefab) as GameObject;
				if (_yowieGob != null)
				{
					_yowieGob.transform.parent = transform;
					int gui3dLayer = LayerMask.NameToLayer("GUI3D");
					_yowieGob.layer = gui3dLayer;
					Utils.ForAllChildren(_yowieGob, c => c.layer = gui3dLayer, true);
					
					_yowieGob.transform.localScale = new Vector3(pair._scale, pair._scale, pair._scale);
					_InitYowie();
				}
				else
				{
					Debug.LogWarning("[GUIYowie] Failed to instantiate Yowie prefab \"" + yowieName + "\"");
				}
			}
			else
			{
				Debug.LogWarning("[GUIYowie] Failed to find Yowie prefab \"" + yowieName + "\"");
			}
		}
		else
		{
			Debug.LogWarning("[GUIYowie] Cannot create Yowie");
		}
	}
	
	private void _DestroyYowie()
	{
		if (_yowieGob != null)
		{
			_yowieGob.transform.parent = null;
			Destroy(_yowieGob);
			_yowieGob = null;
		}
	}

	private void _InitYowie()
	{
		if (_yowieGob != null)
		{
		}
	}
	
	
	/// <summary>
	/// Order matters: activation first so a new ease starts this frame, then the ease step so
	/// _UpdateMessage sees a finished on-screen pose, and last the check that ends a deactivation.
	/// </summary>
	private void _OnUpdate(float dt)
	{
		_CheckActivate();
		_AnimateYowiePos(dt);
		
		if (_isForceRefreshYowiePos)
		{
			_RefreshYowiePos();
			_isForceRefreshYowiePos = false;
		}
		
		_UpdateMessage();
		_UpdateDeactivate(dt);
	}
	
	private void _CheckActivate()
	{
		//
		// Is someone wanting us to be active?
		//
		_isWantActive = false;
		if (_clientMap != null)
		{
			foreach (var client in _clientMap.Values)
			{
				if (client._isWantActive)
				{
					_isWantActive = true;
					break;
				}
			}
		}
		
		if (!_isActive)
		{
			if (_isForceActive || (_isWantActive && _pIsAllowedToActivate))
			{
				Debug.Log("GUI YOWIE activating. Scene [" + Application.loadedLevelName + "]. Lightprobes [" + (LightmapSettings.lightProbes == null? "NULL" : "" + LightmapSettings.lightProbes.count) + "]");
				_Activate();
			}
		}
		
		// Mid-exit _isActive is already false, so a renewed wish goes back through _Activate,
		// which snaps off-screen and eases in again.
		if (_isActive && !_isForceActive)
		{
			if (!_isWantActive || !_pIsAllowedToActivate)
			{
				Debug.Log("GUI YOWIE deactivating. Scene [" + Application.loadedLevelName + "]. Lightprobes [" + (LightmapSettings.lightProbes == null? "NULL" : "" + LightmapSettings.lightProbes.count) + "]");
				_BeginDeactivate();
			}
		}
	}
	
	private void _Activate()
	{
		_InitYowieEnterScreen();
		
		_SetElementsEnabled(true);
		_ShowScreenLayer();
		
		_isActive = true;
		_isDeactivating = false;
	}
	
	/// <summary>
	/// The layer hides at once while the character eases out; _UpdateDeactivate calls
	/// _EndDeactivate once it is fully off-screen.
	/// </summary>
	private void _BeginDeactivate()
	{
		_isActive = false;
		_isDeactivating = true;
		
		_HideScreenLayer();
		_InitYowieExitScreen();
	}
	
	private void _EndDeactivate()
	{
		_SetElementsEnabled(false);
		_isActive = false;
		_isDeactivating = false;
	}
	
	/// <summary>
	/// Goes through the same states as a full deactivation but snaps off-screen instead of easing.
	/// </summary>
	private void _FastDeactivate()
	{
		_isActive = false;
		_isDeactivating = true;
		
		_HideScreenLayer();
		_SetYowieOffScreen();
		
		_SetElementsEnabled(false);
		_isActive = false;
		_isDeactivating = false;
	}
	
	private void _UpdateDeactivate(float dt)
	{
		if (_isDeactivating && _pIsYowieOffScreen)
		{
			_EndDeactivate();
		}
	}


	
	/// <summary>
	/// Blends the pose with Easing.Ease from the start marker to the end marker of the current
	/// direction, using elapsed time over that direction's duration; rotation follows the same
	/// curve.
	/// </summary>
	private void _RefreshYowiePos()
	{
		Vector3 pos;
		Quaternion rot;
		if (_isWantYowieOnScreen)
		{
			pos = Easing.Ease(_yowieEaseOnType, _yowieEaseTime, _yowieEaseOnDuration, _yowieOffScreenPos, _yowieOnScreenPos);
			rot = Easing.Ease(_yowieEaseOnType, _yowieEaseTime, _yowieEaseOnDuration, _yowieOffScreenRot, _yowieOnScreenRot);
		}
		else
		{
			pos = Easing.Ease(_yowieEaseOffType, _yowieEaseTime, _yowieEaseOffDuration, _yowieOnScreenPos, _yowieOffScreenPos);
			rot = Easing.Ease(_yowieEaseOffType, _yowieEaseTime, _yowieEaseOffDuration, _yowieOnScreenRot, _yowieOffScreenRot);
		}
		
		if (_yowieGob != null)
		{
			_yowieGob.transform.position = pos;
			_yowieGob.transform.rotation = rot;
		}
	}


	/// <summary>
	/// Example: duration 0.5 and dt 0.3 gives 0.3, then 0.6 clamped to 0.5; after that no refresh
	/// happens until a new ease resets the time.
	/// </summary>
	private void _AnimateYowiePos(float dt)
	{
		if (_yowieEaseTime < _pYowieEaseDuration)
		{
			_yowieEaseTime += dt;
			_yowieEaseTime = Mathf.Min(_yowieEaseTime, _pYowieEaseDuration);
			_RefreshYowiePos();
		}
	}
	
	/// <summary>
	/// Setting the time to the full duration marks the ease finished, so the pose snaps to the end
	/// point.
	/// </summary>
	private void _SetYowieOnScreen()
	{
		_isWantYowieOnScreen = true;
		_yowieEaseTime = _yowieEaseOnDuration;
		_RefreshYowiePos();
	}
	
	private void _SetYowieOffScreen()
	{
		_isWantYowieOnScreen = false;
		_yowieEaseTime = _yowieEaseOffDuration;
		_RefreshYowiePos();
	}
	
	/// <summary>
	/// Snapping off-screen first makes the ease start from there even when interrupted mid-exit;
	/// time zero restarts it.
	/// </summary>
	private void _InitYowieEnterScreen()
	{
		_SetYowieOffScreen();
		_isWantYowieOnScreen = true;
		_yowieEaseTime = 0;
	}
	
	/// <summary>
	/// Mirror of the enter setup: snap on-screen, then ease out from zero.
	/// </summary>
	private void _InitYowieExitScreen()
	{
		_SetYowieOnScreen();
		_isWantYowieOnScreen = false;
		_yowieEaseTime = 0;
	}
	
	
	/// <summary>
	/// Resets the input state of every object on the current screen so no press or hover carries
	/// over, then hooks the interactivity check; the flag keeps it from subscribing twice.
	/// </summary>
	private void _BlockScreenInput()
	{
		if (!_isBlockingScreenInput)
		{
			Debug.Log("[GUIYowie] Blocking screen input");
			if (Facades<GUILayoutFacade>.Instance != null)
			{
				GUIEd_Screen screen = Facades<GUILayoutFacade>.Instance.currentScreen;
				if (screen != null)
				{
					screen.ForAllGUIObjects(obj =>
					{
						if (obj.input != null)
						{
							obj.input.ResetStateLeave();
						}
						return true;
					}, false);
				}
			}
			
			_isBlockingScreenInput = true;
			if (Facades<GUILayoutFacade>.Instance != null)
			{
				Facades<GUILayoutFacade>.Instance.OnIsObjectInteractive += _IsObjectInteractive;
			}
		}
	}
	/// <summary>
	/// If the facade is gone, only the flag is cleared.
	/// </summary>
	private void _UnblockScreenInput()
	{
		if (_isBlockingScreenInput)
		{
			Debug.Log("[GUIYowie] Unblocking screen input");
			_isBlockingScreenInput = false;
			if (Facades<GUILayoutFacade>.Instance != null)
			{
				Facades<GUILayoutFacade>.Instance.OnIsObjectInteractive -= _IsObjectInteractive;
			}
		}
	}
	
	
	
	private void _ShowScreenLayer()
	{
		if (_screenLayer != null)
		{
			_screenLayer.Activate();
		}
	}
	private void _HideScreenLayer()
	{
		if (_screenLayer != null)
		{
			_screenLayer.Deactivate();
		}
	}
	
	/// <summary>
	/// Input is blocked only when a layer exists to show the message.
	/// </summary>
	private void _ShowMessage()
	{
		if (_screenLayer != null)
		{
			_BlockScreenInput();
			_screenLayer.ShowMessage(_message, _isShowMessageButton, _OnMessageButtonClicked);
		}
	}
	private void _HideMessage()
	{
		if (_screenLayer != null)
		{
			_screenLayer.HideMessage();
		}
		_UnblockScreenInput();
	}
	/// <summary>
	/// A client callback replaces the default. The default drops the current client's message and
	/// re-runs _UpdateMessage so it hides in this call rather than next frame.
	/// </summary>
	private void _OnMessageButtonClicked()
	{
		if (_onMessageButtonClicked != null)
		{
			_onMessageButtonClicked();
		}
		else
		{
			if (_clientMap != null && _clientMap.ContainsKey(_currMessageClientId) && _clientMap[_currMessageClientId] != null)
			{
				_clientMap[_currMessageClientId]._setWantMessage = false;
			}
			_UpdateMessage();
		}
	}
	
	/// <summary>
	/// A message is shown only once the character is fully on-screen, and re-shown for new text;
	/// otherwise a visible message is hidden, including as soon as the exit ease starts.
	/// </summary>
	private void _UpdateMessage()
	{
		_ChooseMessageClient();
		
		if (_isWantMessage && _pIsYowieOnScreen)
		{
			if (!_pIsMessageShown || _isNewMessage)
			{
				_ShowMessage();
				_isNewMessage = false;
			}
		}
		else
		{
			if (_pIsMessageShown)
			{
				_HideMessage();
			}
		}
	}
	
	
	//
	// Internal client management
	//
	private int _CreateClient()
	{
		// Takes the smallest free id from 1 upward, so freed ids are reused. Example: with 1, 2
		// and 4 in use the new client gets 3.
		int clientId = INVALID_CLIENT_ID;
		if (_clientMap != null)
		{
			clientId = FIRST_VALID_CLIENT_ID;
			while (_clientMap.ContainsKey(clientId)) { ++clientId; }
			_clientMap[clientId] = new ClientData(clientId);
		}
		return clientId;
	}
	
	private void _DestroyClient(int clientId)
	{
		if (_clientMap != null && _clientMap.ContainsKey(clientId)) { _clientMap.Remove(clientId); }
	}
	
	/// <summary>
	/// Candidates must want both activity and a message. The strict &gt; keeps the first of equal
	/// priorities in dictionary order, and the current client keeps the slot unless outranked.
	/// Example: current priority 2 against a rival at 2 stays; a rival at 3 takes over. No
	/// candidate gives zero, which clears the message.
	/// </summary>
	private void _ChooseMessageClient()
	{
		int newMessageClientId = INVALID_CLIENT_ID;
		if (_clientMap != null && _clientMap.Count > 0)
		{
			ClientData newMessageClient = null;
			foreach (var client in _clientMap.Values)
			{
				if (client != null && client._isWantActive && client._isWantMessage)
				{
					if (newMessageClient == null || client._messagePriority > newMessageClient._messagePriority)
					{
						newMessageClient = client;
					}
				}
			}
			if (newMessageClient != null)
			{
				ClientData currMessageClient = null;
				if (_clientMap.ContainsKey(_currMessageClientId))
				{
					currMessageClient = _clientMap[_currMessageClientId];
				}
				if (currMessageClient == null || !currMessageClient._isWantActive || !currMessageClient._isWantMessage || currMessageClient._messagePriority < newMessageClient._messagePriority)
				{
					newMessageClientId = newMessageClient._clientId;
				}
				else
				{
					newMessageClientId = _currMessageClientId;
				}
			}
		}
		_SetCurrentMessageClient(newMessageClientId, false);
	}
	
	/// <summary>
	/// Copies the client's fields only on a change of client, new text from the current client, or
	/// force, then clears the client's new flag so the copy happens once. An absent id, such as
	/// zero, clears the wish and filter but leaves the old text.
	/// </summary>
	private void _SetCurrentMessageClient(int newClientId, bool isForce)
	{
		if (_clientMap != null)
		{
			if (_currMessageClientId != newClientId || (_clientMap.ContainsKey(_currMessageClientId) && _clientMap[_currMessageClientId]._isNewMessage) || isForce)
			{
				_currMessageClientId = newClientId;
				if (_clientMap.ContainsKey(newClientId) && _clientMap[newClientId] != null)
				{
					_message							= _clientMap[newClientId]._message;
					_isShowMessageButton				= _clientMap[newClientId]._isShowMessageButton;
					_onMessageButtonClicked				= _clientMap[newClientId]._onMessageButtonClicked;
					_otherGUIFilter						= _clientMap[newClientId]._otherGUIFilter;
					_isWantMessage						= _clientMap[newClientId]._isWantMessage;
					_isNewMessage						= _clientMap[newClientId]._isNewMessage;
					
					_clientMap[newClientId]._isNewMessage = false;
				}
				else
				{
					_otherGUIFilter						= null;
					_isWantMessage						= false;
				}
			}
		}
	}
	
	//
	// Screen block filters
	//
	private void _IsObjectInteractive(GUIEd_Object obj, ref bool rollingResult)
	{
		// Only ever narrows a true result: while a message shows, objects outside the layer's own
		// screen are blocked unless the client filter allows them.
		if (rollingResult)
		{
			if (_pIsMessageShown && _screenLayer != null && obj.screen != _screenLayer.screen)
			{
				if (_otherGUIFilter != null)
				{
					rollingResult = _otherGUIFilter(obj);
				}
				else
				{
					rollingResult = false;
				}
			}
		}
	}


	//
	// Self client
	//
	private void _CreateSelfClient()
	{
		// Guarded so re-enabling doesn't create a second self client.
		if (_selfClientId == INVALID_CLIENT_ID)
		{
			_selfClientId = CreateClient();
		}
		
		if (Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.AddLocationChangeTarget(this);
		}
	}
	
	/// <summary>
	/// Unregisters from location changes, then hides and destroys the self client; DestroyClient
	/// resets _selfClientId to zero so the next enable creates a new one.
	/// </summary>
	private void _DestroySelfClient()
	{
		if (Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.RemoveLocationChangeTarget(this);
		}
		
		if (_selfClientId != INVALID_CLIENT_ID)
		{
			HideMessage(_selfClientId);
			DestroyClient(ref _selfClientId);
		}
	}
	
	/// <summary>
	/// Null or empty text is ignored. If a target screen is given and isn't current, the message
	/// waits for that screen's activation through a handler that removes itself, then retries with
	/// no screen. The button hides the self message and follows the link if one is set.
	/// </summary>
	private void _ShowSelfMessage(string message, string messageButtonLink, GUIEd_Screen targetScreen)
	{
		if (_selfClientId != INVALID_CLIENT_ID && message != null && message.Length > 0)
		{
			bool isScreenWrong = (targetScreen != null && Facades<GUILayoutFacade>.Instance != null && Facades<GUILayoutFacade>.Instance.currentScreen != targetScreen);
			if (isScreenWrong)
			{
				// Declared null first so the lambda can refer to itself when unsubscribing.
				System.Action<JsonData, string, JsonData> onScreenActivated = null;
				onScreenActivated = (locData, link, linkData2) =>
				{
					_ShowSelfMessage(message, messageButtonLink, null);
					targetScreen.onScreenActivated -= onScreenActivated;
				};
				targetScreen.onScreenActivated += onScreenActivated;
			}
			else
			{
				ShowMessage(_selfClientId, message, true, () =>
				{
					_HideSelfMessage();
					if (messageButtonLink != null && messageButtonLink.Length > 0 && Facades<FlowFacade>.Instance != null)
					{
						Facades<FlowFacade>.Instance.FollowLink(messageButtonLink);
					}
				}, null);
			}
		}
	}
	/// <summary>
	/// "message" may be a string or an array of strings, from which one is chosen at random. It is
	/// treated as a localisation key; if the lookup returns nothing, the raw key is shown.
	/// "messageButtonLink" is optional.
	/// </summary>
	private void _ShowSelfMessage(LitJson.JsonData flowData, GUIEd_Screen targetScreen)
	{
		if (flowData != null)
		{
			LitJson.JsonData messageData = flowData.TryGet("message");
			if (messageData != null && messageData.IsArray && messageData.Count > 0)
			{
				messageData = messageData[Random.Range(0, messageData.Count)];
			}
			
			if (messageData != null && messageData.IsString)
			{
				string message = (string) messageData;
				
				if (Facades<LocalisationFacade>.Instance != null)
				{
					string localisedMessage = Facades<LocalisationFacade>.Instance.GetString(message);
					if (localisedMessage != null && localisedMessage.Length > 0)
					{
						Facades<LocalisationFacade>.Instance.ApplyMacros(ref localisedMessage);
						message = localisedMessage;
					}
					else
					{
						Debug.LogWarning("[GUIYowie] Failed to find localisation key: " + message);
					}
				}
				
				string messageButtonLink = null;
				JsonData messageButtonLinkData = flowData.TryGet("messageButtonLink");
				if (messageButtonLinkData != null && messageButtonLinkData.IsString)
				{
					messageButtonLink = (string) messageButtonLinkData;
				}
				
				_ShowSelfMessage(message, messageButtonLink, targetScreen);
			}
		}
	}
	private void _HideSelfMessage()
	{
		if (_selfClientId != INVALID_CLIENT_ID)
		{
			HideMessage(_selfClientId);
		}
	}
	
	//
	// Location data
	//
	private void resetLocationData()
	{
		_locations = new Dictionary<string, LocationData>();
	}

	/// <summary>
	/// Creates a record on the first visit, or if the stored one is null, then counts the visit;
	/// loc stays null only when _locations is null.
	/// </summary>
	private void onVisitLocation(string locationName, out LocationData loc)
	{
		loc = null;
		
		if (_locations != null)
		{
			if (!_locations.ContainsKey(locationName) || _locations[locationName] == null)
			{
				_locations[locationName] = new LocationData(locationName);
			}
			loc = _locations[locationName];
			
			++loc._numVisits;
		}
	}
	
	/// <summary>
	/// Only locations whose data holds a "guiYowie" object are counted or can show a message, and
	/// the target screen comes from the location's "screen" string.
	/// </summary>
	private void _OnLocationChange(string previous, ref string current, string linkName, LitJson.JsonData linkData, LitJson.JsonData currentLocationData)
	{
		if (currentLocationData != null)
		{
			JsonData yowieData = currentLocationData.TryGet("guiYowie");
			if (yowieData != null && yowieData.IsObject)
			{
				LocationData loc;
				onVisitLocation(current, out loc);
				
				JsonData onceData = yowieData.TryGet("once");
				// Example: with "once": true the message shows on the first visit only; on a third
				// visit _numVisits is 3 and it is skipped. A missing or non-boolean "once" always
				// shows.
				if (onceData == null || !onceData.IsBoolean || !(bool)onceData || loc == null || loc._numVisits == 1)
				{
					GUIEd_Screen screen = null;
					JsonData screenData = currentLocationData.TryGet("screen");
					if (screenData != null && screenData.IsString && Facades<GUILayoutFacade>.Instance != null)
					{
						screen = Facades<GUILayoutFacade>.Instance.GetScreen((string) screenData);
					}
					
					_ShowSelfMessage(yowieData, screen);
				}
			}
		}
	}
}
