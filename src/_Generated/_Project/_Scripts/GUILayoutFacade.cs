/*
 * Manages the GUI screens of one layout. Screens are registered through AddScreen, and
 * PostInitialise then turns each screen's layer names into screen references. When the flow calls
 * ChangeLocation, the facade finds the screen named in the location data. Inside a camera
 * transition it deactivates and activates screens and their layers according to their solo,
 * overlay and modal flags. Update has to be called each frame: it counts down the button cooldown
 * in real time and polls the on-screen keyboard. Screen size is read lazily from the layout's GUI
 * camera, and fonts are rebuilt from the layout when localisation loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

using ScreenCoordinateArray = System.Collections.Generic.List<GUIAnchor.ScreenCoordinate>;
using ScreenCoordinateDictionary = System.Collections.Generic.Dictionary<GUIColoured.ComplexColorValueKey, GUIAnchor.ScreenCoordinate>;

public class GUILayoutFacade : ILocationHandler
{
	public GUIEd_Layout			layout;
	public GUIRenderFacade		render;

#region DEFAULT DATA

	private bool				_updating;
	private bool				_refreshing;

	private float				_buttonTimer;
	private float				_lastTime;
	private List<GUIFont>		_fonts;
	private GUIEd_Screen		_previousScreen;
	private GUIEd_Screen		_currentScreen;
	
	private float				_defaultScreenWidth = 700f;
	private float				_defaultScreenHeight = 525f;
	private float				_screenWidth;
	private float				_screenHeight;
	private bool				_fullScreen;
	
	private List<GUIEd_Screen>	_screens = new List<GUIEd_Screen>();
	
	private bool				_waitingForFullScreen;
	private string				_previousBookmark = string.Empty;
	
	public bool					isInteractive = true;

	
	/// <summary>
	/// Handlers receive the object's own isInteractive value in rollingResult and may change it.
	/// With several subscribers, each one sees the value left by the one before.
	/// </summary>
	public delegate void DIsObjectInteractive(GUIEd_Object obj, ref bool rollingResult);
	public DIsObjectInteractive OnIsObjectInteractive;
#endregion

#region PUBLIC METHODS

	/// <summary>
	/// Registers with Facades first. The layout field must be set before Initialise, because
	/// RefreshScreenDimensions reads layout.guiCamera.
	/// </summary>
	public GUILayoutFacade(GUIEd_Layout layout_)
	{
		Facades<GUILayoutFacade>.Register(this);
		
		layout	= layout_;
		render	= new GUIRenderFacade(layout.guiCamera);
		
		Initialise();
	}
	
	/// <summary>
	/// True once the cooldown set by setButtonTime has run out. Update counts it down and clamps it
	/// at zero.
	/// </summary>
	public bool canClickButton
	{
		get	{
				return _buttonTimer <= 0.0f;
			}
	}

	/// <summary>
	/// A zero value means the size was never read or the camera reported zero. Each such read
	/// retries RefreshScreenDimensions, which logs a warning and leaves the value at zero while the
	/// camera still has no size.
	/// </summary>
	public float ScreenWidth
	{ 
		get
		{
			if(_screenWidth == 0f)
			{
				RefreshScreenDimensions();
			}
			return _screenWidth;
		}
	}
	
	public float ScreenHeight
	{
		get
		{
			if(_screenHeight == 0f)
			{
				RefreshScreenDimensions();
			}
			return _screenHeight;
		}
	}
	
	public GUIEd_Screen	currentScreen	{ get { return _currentScreen; } }
	public GUIEd_Screen	previousScreen	{ get { return _previousScreen; } }

	public static void StaticInitialise()
	{
		// Registers DeepThought.Neuron with the factory store under the key "default". This is
		// static and needs no facade instance.
		DeepThought.NeuronFactoryStore.add<DeepThought.Neuron>("default");
	}
	
	public void AddScreen(GUIEd_Screen screen)
	{
		// Sometimes screens are instantiated, this can leave in the name "(Clone)",
		// so this is a safety measure to avoid naming issues down the line
		screen.name = screen.name.Replace("(Clone)", string.Empty);
		// The screen is reparented under the layout. Unless it is self-controlled, it starts
		// inactive until a location change or refresh activates it. Adding the same screen twice
		// lists it twice.
		_screens.Add(screen);
		screen.transform.parent = layout.transform;
		if(!screen.selfControlled)
		{
			screen.gameObject.SetActive(false);
		}
	}
	
	public void RemoveScreen(GUIEd_Screen screen)
	{
		// Only removes the screen from the lookup list. The layers lists of other screens that
		// reference it are left unchanged.
		_screens.Remove(screen);
	}
	
	public void Update()
	{
		// Uses real time, so the cooldown is unaffected by the time scale. On the first call
		// _lastTime is 0, so dt covers the whole time since startup and clears any cooldown.
		// Example: a timer of 0.5 and a dt of 0.016 leave 0.484.
		float dt = Time.realtimeSinceStartup - _lastTime;
		_lastTime = Time.realtimeSinceStartup;
		
		_buttonTimer = Mathf.Max(0.0f, _buttonTimer - dt);
		
		UpdateFullScreen();
		
		UpdateOnScreenKeyboard();
	}
#endregion

#region PRIVATE METHODS
	
	private void Initialise()
	{
		// If the camera reports zero here, the dimensions stay zero and the ScreenWidth and
		// ScreenHeight getters try again later.
		RefreshScreenDimensions();
		
		if(Application.isPlaying)
		{
			_fullScreen = false;
		}
	}
	
	public static void Log(string message, UnityEngine.Object o=null)
	{
		UnityEngine.Debug.Log("<color=yellow><b>GUI: </b></color>" + message,o);
	}

	/// <summary>
	/// Must run after every screen has been added, because layer names are resolved with GetScreen
	/// against the current list. A name with no match is logged and skipped, so layers can be
	/// shorter than layerNames. A screen with no layer names gets null layers, which the code below
	/// checks for.
	/// </summary>
	public void PostInitialise()
	{
		// When the object tree is initalised, connect the Screen objects
		foreach(var screen in _screens)
		{
			if(screen.layerNames.Count > 0)
			{
				screen.layers = new List<GUIEd_Screen>();

				foreach(string layerName in screen.layerNames)
				{
					GUIEd_Screen layer = GetScreen(layerName);

					if (layer == null)
					{
						UnityEngine.Debug.LogError("Error: Screen '" + screen.name + "' specifies a non-existent layer called '" + layerName + "'");
					}
					else
					{
						screen.layers.Add(layer);
					}
				}
			}
			else
			{
				screen.layers = null;
			}
		}
	}
	
#endregion

#region PRIVATE METHODS
	
	/// <summary>
	/// On success the camera size becomes both the current and the default size. The zero-size
	/// early return keeps the earlier values.
	/// </summary>
	private void RefreshScreenDimensions()
	{
		layout.guiCamera.Refresh();
		
		float w = layout.guiCamera.Width;
		float h = layout.guiCamera.Height;
		
		if(w == 0 || h == 0)
		{
			UnityEngine.Debug.LogWarning("Zero height or width for layout");
			return;
		}
		
		SetScreenDimensions(w,h);
		_defaultScreenWidth = w;
		_defaultScreenHeight = h;
	}

	public bool isFullScreen
	{
		get
		{
			return _fullScreen;
		}
	}
	
	public bool isTogglingFullScreen
	{
		get
		{
			return _waitingForFullScreen;
		}
	}
	
	
	private void UpdateFullScreen()
	{
	}
	
	public void SetScreenDimensions(float width, float height)
	{
		Log ("SetScreenDimensions: "+width+" by "+height);
		_screenWidth = width;
		_screenHeight = height;
	}

	//*
	//* HELPER FUNCTIONS
	//*/
	public void setButtonTime(float buttonTime)
	{
		// Overwrites any remaining cooldown rather than adding to it. canClickButton stays false
		// until Update has counted this many real seconds down.
		_buttonTimer = buttonTime;
	}

	private void Repaint()
	{
	}
	
	private void PostRender()
	{
	}
	
	/// <summary>
	/// Replaces the whole font list with a freshly initialised GUIFont for each font in the layout.
	/// GetFont and RefreshFontSet read _fonts, so this must run before them.
	/// </summary>
	public void OnLocalisationLoaded(bool force=false)
	{
		Log("GUILayoutFacade: OnLocalisationLoaded");
		_fonts = new List<GUIFont>();
		foreach(var font in layout.fonts)
		{
			GUIFont newFont = new GUIFont(font);
			newFont.Initialise();
			_fonts.Add(newFont);
		}
	}
	

	/// <summary>
	/// Linear search by exact name. A null or empty name returns null, and with duplicate names the
	/// screen added first wins.
	/// </summary>
	public GUIEd_Screen GetScreen(string name)
	{
		if(name == null || name == string.Empty)
		{
			return null;
		}
		
		for(int i=0; i < _screens.Count; i++)
		{
			if(_screens[i].name == name)
			{
				return _screens[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Matches on each font's _pFontName. If nothing matches, it logs a warning and returns null.
	/// </summary>
	public GUIFont GetFont(string fontName)
	{
		if(_fonts.Count > 0)
		{
			foreach(var font in _fonts)
			{
				if(font._pFontName == fontName)
				{
					return font;
				}
			}
		}
		UnityEngine.Debug.LogWarning("DEV - GUILayoutFacade::GetFont - the font requested can not be found. Font Name: " + fontName);
		return null;
	}
	
	/// <summary>
	/// In play mode Destroy removes the object at the end of the frame; outside play mode
	/// DestroyImmediate is used. Afterwards Unity is asked to unload assets that are no longer
	/// referenced.
	/// </summary>
	private void KillScreen(GUIEd_Screen screen)
	{
		if(screen == null)
		{
			return;
		}
		
		Log("GUILayoutFacade: screen killed [" + screen.name + "]");
		
		screen.RemoveFromLayout();
		
		if(Application.isPlaying)
		{
			GameObject.Destroy(screen.gameObject);
		}
		else
		{
			GameObject.DestroyImmediate(screen.gameObject);
		}
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Returns false when either argument is null or the screen has no layers, so a screen without
	/// layers contains nothing.
	/// </summary>
	private bool ScreenContainsLayer(GUIEd_Screen screen, GUIEd_Screen layer)
	{
		if(screen == null || layer == null || screen.layers == null)
		{
			return false;
		}
		return screen.layers.Contains(layer);
	}
	
#endregion

#region ILocationHanlder
	
	/// <summary>
	/// The location data must carry a "screen" name. The old previous screen is kept so that both
	/// fields can be rolled back if the named screen is not found. The current/previous swap
	/// happens at once. The activation work runs later in the delegate passed to DoTransition,
	/// which reads the fields at that time.
	/// </summary>
	public void ChangeLocation(string previous, ref string current, string linkName, JsonData linkData, JsonData currentLocationData)
	{
		JsonData screenData = currentLocationData.TryGet("screen");
		if(screenData == null)
		{
			UnityEngine.Debug.LogWarning("screen was null");
			return;
		}
		
		string screen = (string)screenData;
		
		var oldPreviousScreen = _previousScreen;
		
		_previousScreen = _currentScreen;
		_currentScreen = GetScreen(screen);
		
		if(_currentScreen != null)
		{
			if(_currentScreen.selfControlled == true)
			{
				UnityEngine.Debug.LogError("Change location: flow should not specify a self-controlled screen [" + screen + "]");
				return;
			}
			
			JsonData transitionTimeData = currentLocationData.TryGet("screenTransitionTime");
			
			// The default is 0.3 seconds. An explicit screenTransitionTime (a JSON double narrowed
			// to float) takes precedence; otherwise re-entering the same screen uses 0. The
			// VideoScreen check below overrides both.
			float transitionTime = 0.3f;
			
			if(transitionTimeData != null)
			{
				transitionTime = (float)(double)transitionTimeData;
			}
			else if (_previousScreen == _currentScreen)
			{
				transitionTime = 0.0f;
			}

			// the video screen switches without a transition
			if (_currentScreen.gameObject.name == "VideoScreen")
				transitionTime = 0.0f;
			
			// Runs only when the screen actually changes. A solo screen deactivates every other
			// screen that is neither its own layer nor self-controlled. Otherwise the previous
			// screen and its layers are hidden unless the new screen is an overlay, though a
			// modal-to-modal change hides them even for an overlay. Layers shared with the new
			// screen stay active.
			render.guiCamera.DoTransition(delegate{
				if(_currentScreen != _previousScreen)
				{
					if(_currentScreen.solo)
					{
						foreach(var s in _screens)
						{
							if(s != _currentScreen && ScreenContainsLayer(_currentScreen, s) == false && s.selfControlled == false)
							{
								s.Deactivate();
								s.isInteractive = false;
							}
						}		
					}
					else if(_previousScreen != null)
					{					
						if(_currentScreen.overlay == false || (_previousScreen.modal == true && _currentScreen.modal == true))
						{
							if(ScreenContainsLayer(_currentScreen, _previousScreen) == false)
							{
								_previousScreen.Deactivate();
							}
							
							if(_previousScreen.layers != null)
							{
								foreach(var layer in _previousScreen.layers)
								{
									if(ScreenContainsLayer(_currentScreen, layer) == false)
									{
										if(layer == null)
										{
											UnityEngine.Debug.LogError("Could not deactivate null screen");
										}
										else
										{
											layer.Deactivate();
										}
									}
								}
							}
						}
						// A modal screen leaves the still-active previous screen visible. It only
						// stops that screen, and its layers not shared with the new screen, from
						// taking input.
						if(_currentScreen.modal && _previousScreen.isActive)
						{
							_previousScreen.isInteractive = false;
							if(_previousScreen.layers != null)
							{
								foreach(var layer in _previousScreen.layers)
								{
									if(ScreenContainsLayer(_currentScreen, layer) == false)
									{
										layer.isInteractive = false;
									}
								}
							}
						}
					}
					
					// Activate layers
					if(_currentScreen.layers != null)
					{
						foreach(var layer in _currentScreen.layers)
						{
							layer.Activate();
							layer.isInteractive = true;
						}
					}
					
					_currentScreen.Activate();
					_currentScreen.isInteractive = true;
				}
				
				// Runs even when re-entering the same screen, so the activation callbacks fire on
				// every location change to it.
				if(_currentScreen != null)
				{
					EnableScreenOnLocationChange(_currentScreen, currentLocationData, linkName, linkData);
					
					if(_currentScreen.layers != null)
					{
						foreach(var layer in _currentScreen.layers)
						{
							EnableLayerOnLocationChange(layer, currentLocationData, linkName, linkData);
						}
					}
				}
				else
				{
					UnityEngine.Debug.LogError("FLOW ERROR GUILayoutFacade: serious problem -> no mono screen for screen??");
					_currentScreen = _previousScreen;
					_previousScreen = oldPreviousScreen;
				}
			}, transitionTime);
		}
		else
		{
			// Restores the previous pair, so a bad link leaves the shown screen unchanged.
			UnityEngine.Debug.LogError("FLOW ERROR Current screen was null via link " + linkName);
			_currentScreen = _previousScreen;
			_previousScreen = oldPreviousScreen;
		}
		// Reached after a transition has been scheduled or after a failed lookup. The two early
		// returns above skip it.
		visible = true;
	}
	
	public int locationChangePriority { get { return -1; } }

	private void EnableScreenOnLocationChange(GUIEd_Screen screen, JsonData locationData, string link, JsonData linkData)
	{
		screen.enabled = true;
		
		if(screen.onScreenActivated != null)
		{
			screen.onScreenActivated(locationData, link, linkData);
		}
	}

	/// <summary>
	/// Same as EnableScreenOnLocationChange but calls onLayerActivated. A null layer is logged
	/// instead of being dereferenced.
	/// </summary>
	private void EnableLayerOnLocationChange(GUIEd_Screen screen, JsonData locationData, string link, JsonData linkData)
	{
		if(screen == null)
		{
			UnityEngine.Debug.LogError("Null Layer Skipped");
		}
		else
		{
			screen.enabled = true;
			
			if(screen.onLayerActivated != null)
			{
				screen.onLayerActivated(locationData, link, linkData);
			}
		}
	}
	
	/// <summary>
	/// Saves the current bookmark, bookmarks the current location, then follows the global
	/// ChangeScreenResolution link. PerformToggleFullscreenRefresh restores the saved bookmark.
	/// </summary>
	public void ToggleFullscreen()
	{
		_waitingForFullScreen = true;
		_previousBookmark = Facades<FlowFacade>.Instance.BookmarkedLocation;
		Facades<FlowFacade>.Instance.SetBookmark(Facades<FlowFacade>.Instance.CurrentLocation);
		Facades<FlowFacade>.Instance.FollowGlobalLink("ChangeScreenResolution");
	}
	
	/// <summary>
	/// In the editor, oldFullscreen is true and the window's own size is used. Outside the editor,
	/// when _fullScreen and Screen.fullScreen agree, the mode toggles. Example: both false gives
	/// oldFullscreen false, so the else branch takes the last entry of Screen.resolutions and sets
	/// fullscreen. Both true gives the default windowed size.
	/// </summary>
	private void PerformToggleFullscreenRefresh()
	{
		bool oldFullscreen = UnityEngine.Application.isEditor ? true : _fullScreen != UnityEngine.Screen.fullScreen;
		if(oldFullscreen != UnityEngine.Screen.fullScreen)
		{
			SetScreenDimensions(UnityEngine.Application.isEditor ? UnityEngine.Screen.width : _defaultScreenWidth, UnityEngine.Application.isEditor ? UnityEngine.Screen.height : _defaultScreenHeight);
			_fullScreen = false;
		}
		else
		{
			var allResolutions = UnityEngine.Screen.resolutions;
			var res = allResolutions[allResolutions.Length-1];
			SetScreenDimensions(UnityEngine.Application.isEditor ? UnityEngine.Screen.width : res.width, UnityEngine.Application.isEditor ? UnityEngine.Screen.height : res.height);	
			_fullScreen = true;
		}
		
		// Applies the resolution when oldFullscreen is false, or when going fullscreen at a size
		// different from the current screen.
		if((oldFullscreen == false) || (_fullScreen == true && (Screen.width != _screenWidth || Screen.height != _screenHeight)))
		{
			Screen.SetResolution((int)_screenWidth, (int)_screenHeight, _fullScreen);
		}
		
		Refresh();
		Facades<GUIRenderFacade>.Instance.Refresh();
		Screen.fullScreen = _fullScreen;
		
		Facades<FlowFacade>.Instance.FollowLink("LoadComplete");
		Facades<FlowFacade>.Instance.SetBookmark(_previousBookmark);
		
		// After restoring the bookmark, two entries are popped off the flow's location stack.
		var l = Facades<FlowFacade>.Instance.GetLocationStack();
		if(l != null)
		{
			l.Pop();
			l.Pop();
		};
	}
	
#endregion

#region PUBLIC METHODS

	/// <summary>
	/// Write-only. Enables or disables the camera of the layout held by the registered facade
	/// instance.
	/// </summary>
	public bool visible
	{
		set
		{
			Facades<GUILayoutFacade>.Instance.layout.guiCamera.camera.enabled = value;
		}
	}
	
   
	/// <summary>
	/// _fonts is null until OnLocalisationLoaded has run, so that must happen first.
	/// </summary>
	public void RefreshFontSet()
	{
		foreach(var font in _fonts)
		{
			font.Initialise();
		}
	}
	
	public bool isRefreshing
	{
		get
		{
			return _refreshing;
		}
	}
	
	/// <summary>
	/// Each screen's isActive is recorded before screen.Refresh and then reapplied, so a refresh
	/// does not change which screens are shown. FullRefreshMode and _refreshing are set only for
	/// the length of the loop.
	/// </summary>
	public void Refresh()
	{
		_refreshing = true;
		
		GUIObjectImageData.FullRefreshMode = true;
		
		foreach(var screen in _screens)
		{
			bool active = screen.isActive;
			screen.Refresh();
			if(active)
			{
				screen.Activate();
			}
			else
			{
				screen.Deactivate();
			}
		}
		
		GUIObjectImageData.FullRefreshMode = false;
		_refreshing = false;
	}

	public bool IsObjectInteractive(GUIEd_Object obj)
	{
		// A null object counts as not interactive. Otherwise the result starts from the object's
		// own flag and passes through the OnIsObjectInteractive handlers.
		bool rollingResult = false;
		
		if(obj != null)
		{
			rollingResult = obj.isInteractive;
			
			if(OnIsObjectInteractive != null)
			{
				OnIsObjectInteractive(obj, ref rollingResult);
			}
		}
		
		return rollingResult;
	}
	
	
	//this is a very simplistic test implementation
	//it is not fit for production or behaviour
	//      also canceling or a change from language will skip the other two events - the info is not kept like this
	//this is just here for demonstration
	private Action<string> _onKeyboardFinished;
	
	/// <summary>
	/// Non-null while a keyboard opened here is still pending. UpdateOnScreenKeyboard clears it
	/// once the keyboard stops being active.
	/// </summary>
	private TouchScreenKeyboard	_onScreenKeyboard;

	public void ShowMobileTouchScreenKeyboard(string text, Action<string> onComplete, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool password = false)
	{
		// don't show a keyboard if there is already one showing
		// the means that the one is still showing
		if (_onScreenKeyboard != null)
		{
			if (onComplete != null)
				onComplete(text); // this is an immediate callback (kind of pointless to have a load of words that just come straight back, but if that's what they want...)
			
			return;
		}
		
		_onKeyboardFinished = onComplete;
		// Opens without autocorrection, single-line and without the alert flag. Only the text,
		// type and password options come from the caller.
		_onScreenKeyboard = TouchScreenKeyboard.Open(text, type, false, false, password, false);
	}
	
	/// <summary>
	/// Called from Update, so onComplete fires about a frame after the keyboard closes, with
	/// whatever text it holds.
	/// </summary>
	private void UpdateOnScreenKeyboard()
	{	
		// if there is a keyboard and it's no longer active then call the complete event
		if (_onScreenKeyboard != null && _onScreenKeyboard.active == false)
		{
			if (_onKeyboardFinished != null)
				_onKeyboardFinished(_onScreenKeyboard.text); // it may be null since, for example, done as a string method
			
			// this is all cleaned up now
			_onScreenKeyboard = null;
			_onKeyboardFinished = null;
			
		}
		
	}
	
#endregion
}
