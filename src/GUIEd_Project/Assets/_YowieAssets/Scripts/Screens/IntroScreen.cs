/*
 * Drives the intro menu screen. On activation it subscribes to the content facade's completion and
 * fatal-error events, fills in the news and a random code hint, and shows one of three layouts by
 * toggling four configurable object groups: loading or loaded, error (exit app), and offline.
 * Update falls back to the offline layout on a load timeout or lost connection, refreshes the news
 * once the news facade reports loaded, and advances a timed promo-banner carousel with pagination
 * LEDs. A submitted unlock code sets the "IsValidCode" and "IsValidStickerCode" flow conditions
 * and shows a result popup. When loading ends a GUIYowie client is activated, and it is released
 * on deactivation.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// Defines behaviours for the Intro menu screen.
/// </summary>
public class IntroScreen : ScreenBase
{
    // constants
    private const float _cDownloadTimeOut = 90.0f;     // 90 seconds

    /// <summary>
    /// OnCodeValid compares CodeVO.type against these values to pick a popup; any other type gets
    /// no popup.
    /// </summary>
    private const String UNLOCK_STICKER = "sticker";
    private const String UNLOCK_CRYSTAL = "crystal";

    private const String LOCAL_DEFAULT_CODE = "EnterCode";
    private const String LOCAL_DEFAULT_HINT = "CodeHint";
    private const String LOCAL_KEY_CODE_INVALID = "CodeInvalid";
    private const String LOCAL_KEY_CODE_STICKER = "CodeValidSticker";
    private const String LOCAL_KEY_CODE_CRYSTAL = "CodeValidCrystal";
    private const String LOCAL_KEY_PREFIX = "IntroScreen/";

    // UI elements
    public GUIEd_Object newsTitle;
    public GUIEd_Object newsText;
    public GUIEd_Object codeInput;
    public GUIEd_Object codeHint;
    public GUIEd_Object popupCode;
    public GUIEd_Object popupMessage;
    public GUIEd_Object popupTitle;
    public GUIEd_Object enterCodeTitle;
    public GUIEd_Object[] promoBanners;
    public GUIEd_Object promoBannerPageLedBox;
    public GUIEd_Object promoBannerPageLedPrefab;
    /// <summary>
    /// Gap between LEDs as a fraction of one LED's width, not in pixels: 0.5 with 20-pixel LEDs
    /// gives a 10-pixel gap.
    /// </summary>
    public float promoBannerPageLedSpacing;
    /// <summary>
    /// Seconds each banner stays up before _UpdateBanners moves on; the timer restarts whenever the
    /// shown banner changes.
    /// </summary>
    public float promoBannerPeriod;

    // private
    private Rect? screenBounds;
    public GUIStyle inputTextFieldStyle;
    /// <summary>
    /// inputTextDefault keeps the localised prompt; inputText is blanked while loading or after a
    /// submit and restored from the default once loading ends.
    /// </summary>
    private string inputTextDefault, inputText;
    private bool _waitingForContent = false;
    /// <summary>
    /// Starts true; while true, Update counts toward the timeout and hides the menu bar buttons
    /// every frame. Loading completion or the offline fallback clears it.
    /// </summary>
    private bool _waitingForLoad = true;
    /// <summary>
    /// Once set, ShowLoadingContent returns at once, so a late OnLoadingComplete cannot replace the
    /// offline layout; OnScreenActivated clears it when online.
    /// </summary>
    private bool _isOffLine = false;

    /// <summary>
    /// The three Show*Content methods set the visibility of these four groups; null arrays and null
    /// entries are skipped.
    /// </summary>
    public GUIEd_Object[] _hiddenWhileLoading = new GUIEd_Object[1];
    public GUIEd_Object[] _hiddenAfterLoading = new GUIEd_Object[1];
    public GUIEd_Object[] _shownOnError = new GUIEd_Object[1];
    public GUIEd_Object[] _shownOnOffLine = new GUIEd_Object[1];

    /// <summary>
    /// One PaginationLed per banner, indexed like promoBanners; an entry stays null where AddChild
    /// returned null or the prefab has no PaginationLed.
    /// </summary>
    PaginationLed[] _bannerPageLeds = null;
    /// <summary>
    /// Zero when promoBanners is unassigned, and then every carousel method does nothing.
    /// </summary>
    int _pNumBanners
	{
		get {return promoBanners != null ? promoBanners.Length : 0;}
	}
    /// <summary>
    /// -1 means no banner is shown yet, so the first _SetCurrentBanner call has nothing to hide.
    /// </summary>
    int _currBannerIdx = -1;
    float _bannerTimer = 0.0f;

    float _timeLoading = 0.0f;

    /// <summary>
    /// Handle returned by GUIYowie.CreateClient; INVALID_CLIENT_ID means no client is held.
    /// OnScreenDeactivated passes it by ref to DestroyClient.
    /// </summary>
    private int _guiYowieClientId = GUIYowie.INVALID_CLIENT_ID;

    #region --- UNITY METHODS ---
    // ===========================================================
    // UNITY METHODS
    // ===========================================================

    void Awake()
	{
		screen.onScreenActivated = OnScreenActivated;
		screen.onScreenDeactivated = OnScreenDeactivated;

		screen.onRefresh = OnRefresh;
        // These are global Input settings, so they stay in effect after this screen is left.
        Input.multiTouchEnabled = false;
        Input.simulateMouseWithTouches = false;
	}

	#endregion

	#region --- CALLBACKS ---
	// ===========================================================
	// CALLBACKS
	// ===========================================================

	void OnScreenActivated(JsonData locationData, String link, JsonData linkData)
	{
		((DLCFacade_YOWAPP)DLCFacade.Instance)._onAllDLCLoadingComplete -= OnLoadingComplete;
		((DLCFacade_YOWAPP)DLCFacade.Instance)._onFatalError -= OnLoadingError;
		((DLCFacade_YOWAPP)DLCFacade.Instance)._onAllDLCLoadingComplete += OnLoadingComplete;
		((DLCFacade_YOWAPP)DLCFacade.Instance)._onFatalError += OnLoadingError;

		// The -= before each += above stops repeated activations from stacking duplicate handlers.
		// Both strings start as the localised prompt.
		inputTextDefault = inputText = Facades<LocalisationFacade>.Instance.GetString( "IntroScreen/EnterCode" );

		// The integer Range excludes its upper bound, so it returns 0 or 1 and each hint is chosen
		// about half the time.
		if ( UnityEngine.Random.Range(0, 2) == 1 )
		{
			setLocalTextOnObject( codeHint, "IntroScreen/CodeHint2" );
		}
		else
		{
			setLocalTextOnObject( codeHint, "IntroScreen/CodeHint1" );
		}

		// SetUpContent does nothing until news has loaded, and Update retries it later. onShow
		// does the same reset work as OnRefresh.
		SetUpContent();
		onShow();

		// When online, _waitingForLoad picks the loading layout, or the loaded one if an earlier
		// activation already finished loading. When offline, the loaded-state setup runs first and
		// then the offline groups are shown; that setup is skipped if _isOffLine is already set.
		if ( ExternalMessageHandler.Instance._pIsOnline )
		{
			_isOffLine = false;
			ShowLoadingContent( _waitingForLoad );
		}
		else
		{
			ShowLoadingContent( false );

			_isOffLine = true;
			ShowOffLineContent();
		}
	}


    /// <summary>
    /// Handler for _onAllDLCLoadingComplete; it has no effect once the screen has gone offline.
    /// </summary>
    public void OnLoadingComplete()
    {
		ShowLoadingContent( false );
    }


	/// <summary>
	/// A fatal loading error switches to the exit layout even if the offline layout is showing.
	/// </summary>
	public void OnLoadingError()
	{
		ShowExitAppContent();
	}


	/// <summary>
	/// With loading true it shows _hiddenAfterLoading and hides _hiddenWhileLoading; with false it
	/// does the reverse. The offline and error groups are hidden either way. With false it also
	/// ends the wait, clears the code field, restores the menu bar, creates a random Yowie if none
	/// exists, and activates this screen's GUIYowie client.
	/// </summary>
	void ShowLoadingContent( bool loading )
	{
		if ( _isOffLine )
		{
			return;
		}

		if ( _hiddenWhileLoading != null )
		{
			for ( int i = 0; i < _hiddenWhileLoading.Length; ++i )
			{
				if ( _hiddenWhileLoading[i] == null )
				{
					continue;
				}
					
				_hiddenWhileLoading[i].visible = !loading;
			}
		}

		// toggle any show/hide colapse items
		if ( _hiddenAfterLoading != null )
		{
			for ( int i = 0; i < _hiddenAfterLoading.Length; ++i )
			{
				if ( _hiddenAfterLoading[i] == null )
				{
					continue;
				}
					
				_hiddenAfterLoading[i].visible = loading;
			}
		}

		if ( _shownOnOffLine != null )
		{
			for ( int i = 0; i < _shownOnOffLine.Length; ++i )
			{
				if ( _shownOnOffLine[i] == null )
				{
					continue;
				}
					
				_shownOnOffLine[i].visible = false;
			}
		}

		if ( _shownOnError != null )
		{
			for ( int i = 0; i < _shownOnError.Length; ++i )
			{
				if ( _shownOnError[i] == null )
				{
					continue;
				}
					
				_shownOnError[i].visible = false;
			}
		}

		if ( loading )
		{
            inputText = String.Empty;
		}
		else
		{
			// Stops Update's timeout count and its per-frame hiding of the menu bar buttons.
			_waitingForLoad = false;

			codeInput.input._pKeyboardText = String.Empty;
			enterCodeTitle.visible = true;

			if ( MenuBar.Instance != null )
			{
				MenuBar.Instance.ReSetButtonLayout();
			}

			inputText = inputTextDefault;


			// ----- YOWIE -----
			if ( GUIYowie.Instance != null )
			{
				if ( ! GUIYowie.Instance.IsYowieCreated )
				{
					GUIYowie.Instance.CreateRandomYowie();					
				}

				// The existing client is reused across repeated calls, so only one id is held
				// until deactivation.
				if ( _guiYowieClientId == GUIYowie.INVALID_CLIENT_ID )
				{
					_guiYowieClientId = GUIYowie.Instance.CreateClient();
				}

				GUIYowie.Instance.Activate( _guiYowieClientId );
			}
			// -----------------
		}
	}

	/// <summary>
	/// Error layout: every group is hidden except _shownOnError, the prompt is cleared and all menu
	/// bar buttons are hidden. _waitingForLoad is left unchanged, so if the error arrives before
	/// loading ends, Update can still switch to the offline layout after the timeout.
	/// </summary>
	void ShowExitAppContent()
	{
		if ( _hiddenWhileLoading != null )
		{
			for ( int i = 0; i < _hiddenWhileLoading.Length; ++i )
			{
				if ( _hiddenWhileLoading[i] == null )
				{
					continue;
				}
					
				_hiddenWhileLoading[i].visible = false;
			}
		}

		// toggle any show/hide colapse items
		if ( _hiddenAfterLoading != null )
		{
			for ( int i = 0; i < _hiddenAfterLoading.Length; ++i )
			{
				if ( _hiddenAfterLoading[i] == null )
				{
					continue;
				}
					
				_hiddenAfterLoading[i].visible = false;
			}
		}

		if ( _shownOnOffLine != null )
		{
			for ( int i = 0; i < _shownOnOffLine.Length; ++i )
			{
				if ( _shownOnOffLine[i] == null )
				{
					continue;
				}
					
				_shownOnOffLine[i].visible = false;
			}
		}

		if ( _shownOnError != null )
		{
			for ( int i = 0; i < _shownOnError.Length; ++i )
			{
				if ( _shownOnError[i] == null )
				{
					continue;
				}
					
				_shownOnError[i].visible = true;
			}
		}
		

		inputText = String.Empty;

		if ( MenuBar.Instance != null )
		{
			MenuBar.Instance.HideAllButtons();
		}
	}

	/// <summary>
	/// _isOffLine is set first so later ShowLoadingContent calls return early. Clearing
	/// _waitingForLoad stops Update's timeout check.
	/// </summary>
	void ShowOffLineContent()
	{
		_isOffLine = true;
		_waitingForLoad = false;

		if ( _hiddenWhileLoading != null )
		{
			for ( int i = 0; i < _hiddenWhileLoading.Length; ++i )
			{
				if ( _hiddenWhileLoading[i] == null )
				{
					continue;
				}
					
				_hiddenWhileLoading[i].visible = false;
			}
		}
		
		// toggle any show/hide colapse items
		if ( _hiddenAfterLoading != null )
		{
			for ( int i = 0; i < _hiddenAfterLoading.Length; ++i )
			{
				if ( _hiddenAfterLoading[i] == null )
				{
					continue;
				}
					
				_hiddenAfterLoading[i].visible = false;
			}
		}
		
		if ( _shownOnError != null )
		{
			for ( int i = 0; i < _shownOnError.Length; ++i )
			{
				if ( _shownOnError[i] == null )
				{
					continue;
				}
					
				_shownOnError[i].visible = false;
			}
		}
		
		if ( _shownOnOffLine != null )
		{
			for ( int i = 0; i < _shownOnOffLine.Length; ++i )
			{
				if ( _shownOnOffLine[i] == null )
				{
					continue;
				}
					
				_shownOnOffLine[i].visible = true;
			}
		}
	}

	
	void OnOfflinePlayPressed()
	{
		Debug.Log( "FLOW: Play Offline" );

		// change to offline screen here
		Facades<FlowFacade>.Instance.FollowLink( "PlayOffline" );
	}
	
	
	/// <summary>
	/// Application.Quit has no effect in the editor or the web player.
	/// </summary>
	void OnExitApp()
	{
		Application.Quit();
	}

	/// <summary>
	/// The handle is passed by ref so DestroyClient can write back to the field.
	/// </summary>
	void OnScreenDeactivated()
	{
		if ( GUIYowie.Instance != null )
		{
			GUIYowie.Instance.Deactivate( _guiYowieClientId );
			GUIYowie.Instance.DestroyClient( ref _guiYowieClientId );
		}
	}
	/// <summary>
	/// Resets the screen to its entry state: rebuilds banners, empties the code field, sizes the
	/// input font to 35% of the code box height (a 100-pixel box gives size 35), removes both code
	/// flow conditions, resets the intro sticker and hides popups.
	/// </summary>
	void onShow()
	{
		_InitBanners();
        codeInput.input._pKeyboardText = String.Empty;
		enterCodeTitle.visible = true;
		codeInput.Refresh();
		screenBounds = codeInput.screenBounds;
		inputTextFieldStyle.fontSize = (int)( screenBounds.Value.height * 0.35f );

		if (Facades<FlowFacade>.Instance != null)
		{
			Facades<FlowFacade>.Instance.RemoveFlowCondition("IsValidCode");
            Facades<FlowFacade>.Instance.RemoveFlowCondition("IsValidStickerCode");
		}

		
		if ( Facades<StickerFacade>.Instance != null )
		{
			Facades<StickerFacade>.Instance.ResetIntroScreenSticker();
        }

		HidePopup();
	}

    /// <summary>
    /// Hides the title overlay once the field is entered; onShow and OnSubmitCode show it again.
    /// </summary>
    void OnEnterTextField()
    {
		enterCodeTitle.visible = false;
    }

	void OnRefresh()
	{	
		onShow();
	}

	void Update()
	{
		// Outside the web player, the wait switches to offline after 90 seconds or as soon as the
		// connection drops. The return skips the rest of this frame, banners included.
		if ( _waitingForLoad )
		{
			if ( !Application.isWebPlayer ) // timeout not relevant for web player as default download method will time out
			{
				_timeLoading += Time.deltaTime;
				
				if (_timeLoading > _cDownloadTimeOut || ! ExternalMessageHandler.Instance._pIsOnline )
				{
					ShowOffLineContent();
					return;
				}
			}

			if ( MenuBar.Instance != null )
			{
				MenuBar.Instance.HideAllButtons();
			}
		}

		// While news is loaded the two branches alternate: one frame sets _waitingForContent true,
		// and the next calls SetUpContent, which clears it, so the news text is rewritten every
		// second frame. Before loading the flag simply stays true.
		if ( Facades<NewsFacade>.Instance._pLoaded && _waitingForContent )
		{
			SetUpContent();
		}
		else
		{
			_waitingForContent = true;
		}

		_UpdateBanners( Time.deltaTime );
	}

    /// <summary>
    /// Shows only the first news item. Once loaded it indexes news[0] directly, so it expects at
    /// least one item.
    /// </summary>
    void SetUpContent()
    {
		if  (! Facades<NewsFacade>.Instance._pLoaded )
		{
			return;
		}

		_waitingForContent = false;
        NewsVO item = Facades<NewsFacade>.Instance.news[0];
		
        setTextOnObject(newsTitle, item.title);
		
        setTextOnObject(newsText, item.body);
    }

    void onPlayPressed()
    {
        Debug.Log("FLOW: play");
        Facades<FlowFacade>.Instance.FollowLink("Play");
    }

    /// <summary>
    /// The text is upper-cased before validation, so "ab12" is checked as "AB12". A null CodeVO
    /// counts as invalid. Either way the field is emptied and the title shown again.
    /// </summary>
    void OnSubmitCode()
    {
        inputText = codeInput.input._pKeyboardText.ToUpper();

        CodeVO result = UnlockCodes.Instance.ValidateCode(inputText);

        if(result == null)
        {
            OnCodeFail();
        }
        else
        {
            OnCodeValid(result);
        }
		
        inputText = String.Empty;
        codeInput.input._pKeyboardText = inputText;
		enterCodeTitle.visible = true;
	}

    /// <summary>
    /// IsValidStickerCode is true only for type "sticker", which also stores the code's id as the
    /// intro sticker. A crystal code only shows its popup, and other types set the conditions with
    /// no popup.
    /// </summary>
    void OnCodeValid(CodeVO unlockedCode)
    {
        Facades<FlowFacade>.Instance.SetFlowCondition("IsValidCode", true);
        Facades<FlowFacade>.Instance.SetFlowCondition("IsValidStickerCode", unlockedCode.type == UNLOCK_STICKER);

        switch (unlockedCode.type)
        {
            case UNLOCK_STICKER:
                PopupLayer.Instance.ShowPopup("IntroScreen/CodeValidSticker");
                Facades<StickerFacade>.Instance.IntroScreenStickerId = unlockedCode.id;
                break;
            case UNLOCK_CRYSTAL:
                PopupLayer.Instance.ShowPopup("IntroScreen/CodeValidCrystal");
                break;
        }
        
        Debug.Log("VALIDATE CODE: valid");
    }

    /// <summary>
    /// Both conditions are set false so an earlier valid code does not carry over; the failure uses
    /// the inline popupCode rather than PopupLayer.
    /// </summary>
    void OnCodeFail()
    {
        Facades<FlowFacade>.Instance.SetFlowCondition("IsValidCode", false);
        Facades<FlowFacade>.Instance.SetFlowCondition("IsValidStickerCode", false);

        Debug.Log("VALIDATE CODE: fail");

        popupCode.visible = true;
    }

	void HidePopup()
	{
		popupCode.visible = false;
		popupMessage.visible = false;
	}

	/// <summary>
	/// All banners are hidden first, so forcing index 0 matters: if _currBannerIdx is already 0
	/// from an earlier show, an unforced call would leave nothing visible.
	/// </summary>
	void _InitBanners()
	{
		if ( promoBanners != null )
		{
			foreach ( GUIEd_Object go in promoBanners )
			{
				if ( go != null )
				{
					go.visible = false;
				}
			}
			
			_CreateBannerPageLeds();
			_SetCurrentBanner( 0, true );
		}
		
	}
	/// <summary>
	/// Only children whose names start with "led" are removed, which matches how
	/// _CreateBannerPageLeds names them; other children of the box stay. Destroy takes effect at
	/// the end of the frame.
	/// </summary>
	void _DestroyBannerPageLeds()
	{
		if ( promoBannerPageLedBox != null )
		{
			foreach ( Transform child in promoBannerPageLedBox.transform )
			{
				if ( child.name.StartsWith( "led" ) )
				{
					Destroy( child.gameObject );
				}
			}			
		}
	}
	/// <summary>
	/// Centres one LED per banner. From the first LED's width w it computes total = n·w +
	/// spacing·w·(n−1), start = (box − total)/2 and step = w + spacing·w. For example, with box
	/// 200, n 3, w 20 and spacing 0.5: total 80, start 60, LEDs at 60, 90 and 120.
	/// </summary>
	void _CreateBannerPageLeds()
	{
		_DestroyBannerPageLeds();
		
		int numBanners = _pNumBanners;
		
		if ( promoBannerPageLedBox != null && promoBannerPageLedPrefab != null )
		{
			_bannerPageLeds = new PaginationLed[ numBanners ];
			if ( _bannerPageLeds != null )
			{
				float boxWidth = promoBannerPageLedBox.pixelWidth;
				
				float ledWidth, totalLedsWidth;
				
				float ledOffsetX = 0.0f, ledDeltaX = -1.0f;
				
				GUIEd_Object goLed;
				for ( int i = 0; i < numBanners; ++i )
				{
					goLed = promoBannerPageLedBox.AddChild( promoBannerPageLedPrefab, "led" + i.ToString("D02") );
					if ( goLed != null )
					{
						// A negative ledDeltaX marks the layout as unmeasured; it is measured
						// once, from the first LED that was added.
						if ( ledDeltaX < 0.0f )
						{
							ledWidth = goLed.GetRawScreenBounds().width;
							totalLedsWidth = ledWidth * numBanners + promoBannerPageLedSpacing * ledWidth * ( numBanners - 1 );
							ledOffsetX = 0.5f * ( boxWidth - totalLedsWidth );
							ledDeltaX = ledWidth + promoBannerPageLedSpacing * ledWidth;
						}
						
						goLed.pixelOffsetX = ledOffsetX;
						_bannerPageLeds[i] = goLed.GetComponent<PaginationLed>();
						if ( _bannerPageLeds[i] != null )
						{
							_bannerPageLeds[i].pState = PaginationLed.State.Off;
						}
						
					}
					
					// Once measured, the offset advances even when AddChild returned null, so a
					// failed LED leaves an empty slot.
					ledOffsetX += ledDeltaX;
				}
			}
			
		}
	}

	/// <summary>
	/// Hides the old banner and turns its LED off, then shows the new banner, lights its LED and
	/// restarts the timer. Out-of-range indices are skipped on either side. isForce reapplies an
	/// unchanged index.
	/// </summary>
	void _SetCurrentBanner( int bannerIdx, bool isForce )
	{
		if ( _currBannerIdx != bannerIdx || isForce )
		{
			int numBanners = _pNumBanners;
			if ( 0 <= _currBannerIdx && _currBannerIdx < numBanners )
			{
				// hide current banner
				if ( promoBanners != null && promoBanners[ _currBannerIdx ]  != null )
				{
					promoBanners[ _currBannerIdx ].visible = false;
				}
				
				// disable page led
				if ( _bannerPageLeds != null && _bannerPageLeds[ _currBannerIdx ] != null )
				{
					_bannerPageLeds[ _currBannerIdx ].pState = PaginationLed.State.Off;
				}
			}
			
			_currBannerIdx = bannerIdx;
			
			if ( 0 <= _currBannerIdx && _currBannerIdx < numBanners )
			{
				// show new banner
				if ( promoBanners != null && promoBanners[ _currBannerIdx ]  != null )
				{
					promoBanners[ _currBannerIdx ].visible = true;
				}
				
				// enable page led
				if ( _bannerPageLeds != null && _bannerPageLeds[ _currBannerIdx ] != null )
				{
					_bannerPageLeds[ _currBannerIdx ].pState = PaginationLed.State.On;
				}
			}
			
			_bannerTimer = 0.0f;
		}
	}
	
	/// <summary>
	/// Wraps into 0..n−1: with 4 banners, 3+1 gives 0 and 0−1 gives 3. From the initial −1, a step
	/// of +1 lands on 0.
	/// </summary>
	void _ChangeCurrentBanner( int delta )
	{
		int numBanners = _pNumBanners;
		if ( numBanners > 0 )
		{
			int newBannerIdx = _currBannerIdx+delta;
			while ( newBannerIdx < 0 )
			{
				newBannerIdx += numBanners;
			}
			while ( newBannerIdx >= numBanners )
			{
				newBannerIdx -= numBanners;
			}
			
			_SetCurrentBanner( newBannerIdx, false );
		}		
	}
	
	/// <summary>
	/// A promoBannerPeriod of zero or less advances a banner every frame.
	/// </summary>
	void _UpdateBanners( float dt )
	{
		_bannerTimer += dt;
		if ( _bannerTimer > promoBannerPeriod )
		{
			// time to show next banner
			_ChangeCurrentBanner( 1 );
		}
	}

	// ---- button events ----
	// - promo banner -
	public void OnPromoBannerScrollPressed( int direction )
	{
		// Any integer wraps around the banner count. A step that lands on the same index does not
		// restart the auto-advance timer.
		_ChangeCurrentBanner( direction );
	}
	// -----------------------
    #endregion
}
