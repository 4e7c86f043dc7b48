/*
 * Runs the game's on-screen HUD and its popups. On activation it clears every popup, hides the HUD
 * and shows the intro popup one second later. During play the controller pushes level, lives,
 * size-bar, arrow and meter-letter changes through the public methods. The end popups record
 * progress on Ranger, and the failed popup also sends a save request. Update slides in the current
 * popup, cycles rainbow colours over the letters once the meter is full and fills the XP bar.
 * currPopup is shared state: it drives the slide-in and blocks pause or help while any popup is
 * open.
 */
using UnityEngine;
using LitJson;

public class SnappySnacksHUD : ScreenBase
{
	public static SnappySnacksHUD Instance;
		
	private const string GAME_ID = "SnappySnacks";
	
	public GUIEd_Object hud;
	public GUIEd_Object muteButton;
	public GUIEd_Object iconAudioOn;
	public GUIEd_Object iconAudioOff;
	public GUIEd_Object pauseButton;

	public GUIEd_Object levelValueText;
	
	public GUIEd_Object popUp_Intro;
	public GUIEd_Object popUp_Complete;
	public GUIEd_Object popUp_Failed;
	public GUIEd_Object popUp_Pause;
	public GUIEd_Object popUp_Help;
	
	private const string LEVEL_KEY = "Level";
	private const string SCORE_KEY = "Lives";
	private const string POP_BODY_LOSE_KEY = "PopUpBodyLose";
	private const string POP_BODY_NEW_GAME_KEY = "PopUpBodyNewGame";
	private const string POP_BODY_WIN_KEY = "PopUpBodyYouWin";
	private const string POP_BODY_PAUSE_KEY = "Paused";
	private const string POP_BUTTON_MENU_KEY = "PopUpMenuButton";
	private const string POP_BUTTON_NEXT_LEVEL_KEY = "PopUpNextLevelButton";
	private const string POP_BUTTON_PLAY_AGAIN_KEY = "PopUpPlayAgainButton";
	private const string POP_BUTTON_PLAY_KEY = "PopUpPlayButton";
	private const string POP_BUTTON_CONTINUE_KEY = "Continue";
	private const string POP_TITLE_KEY = "PopUpTitle";
	private const string PREFIX = "SnappySnacks/";

	public GUIEd_Object bonusText;
	public GUIEd_Object sizeIncreaseBar;
	public GUIEd_Object sizeIncreaseArrow1;
	public GUIEd_Object sizeIncreaseArrow2;
	
	public GUIEd_Object levelReached;
	public GUIEd_Object levelBest;
	
	public GUIEd_Object endCrystals;
	public GUIEd_Object endXp;
	
	public GUIEd_Object popUp_FailedBar;
	
	public GUIEd_Object yowiePopup;
	public GUIEd_Object[] yowieWordCharArray;
	
	public GUIEd_Object[] lives;
	
	/// <summary>
	/// Seconds that have passed while the rainbow is on; the modulo in Update wraps it into one
	/// rainbow cycle, so it never needs resetting.
	/// </summary>
	private float colourTimer;
	
	private const float TIME_TO_COMPLETE_RAINBOW = 1f;
	private const float EASE_IN_TIME = 1f;
	
	/// <summary>
	/// Fill fraction (0..1) that the XP bar stops at on its final pass; set by SetXPBar.
	/// </summary>
	private float barwidth = 0f;
	/// <summary>
	/// Full bar passes still to animate before the final one; showFailed sets it to the number of
	/// Ranger levels gained.
	/// </summary>
	private float fillCount = 0f;
	/// <summary>
	/// -1 means no size ratio has arrived yet; otherwise OnScreenRefreshed applies it again after a
	/// layout refresh.
	/// </summary>
	private float lastRatio = -1f;
	
	private static Color[] rainbowColours = new Color[]
	{
		Color.red,
		Color.Lerp(Color.red, Color.yellow, 0.5f),
		Color.yellow,
		Color.green,
		Color.blue,
		Color.Lerp(Color.blue, Color.red, 0.5f),
	};
	
	/// <summary>
	/// Width added to the XP bar per frame, so the fill speed follows the frame rate.
	/// </summary>
	private float fillRate = 0.02f;
	/// <summary>
	/// Full pixel width of the size bar, used as the 100% reference; -1 until first captured.
	/// </summary>
	private float sizeBarWidth = -1;
	
	/// <summary>
	/// Start point of the popup ease in Update; showPopup moves each newly shown popup here.
	/// </summary>
	private Vector3 HIDDEN_POS = Vector3.zero;

	private bool doAnimateXP;
	private bool doRainbowColours;
	private GUIEd_Object currPopup;
	
	/// <summary>
	/// Taken from realtimeSinceStartup so the ease still runs when Time.timeScale is changed, for
	/// example while paused.
	/// </summary>
	private float currPopupShowTime;
	
	void Awake()
	{
		Instance = this;
		screen.onScreenActivated = this.OnScreenActivated;
		screen.onRefresh = this.OnScreenRefreshed;
		screen.onScreenDeactivated = this.OnScreenDeactivated;
	}

	/// <summary>
	/// Takes the bar's width after a refresh as the new full width, then applies the stored ratio
	/// again; for example, ratio 0.5 on a 200 px bar gives 100 px.
	/// </summary>
	void OnScreenRefreshed()
	{
		if (sizeIncreaseBar == null) return;
		
		sizeBarWidth = sizeIncreaseBar.pixelWidth;
		
		if (lastRatio != -1f)
		{
			sizeIncreaseBar.pixelWidth = lastRatio * sizeBarWidth;
			sizeIncreaseBar.PollBounds();
		}
	}
	
	void OnScreenActivated( JsonData locationData, string link, JsonData linkData)
	{
		stopAllAmbientTracks();
	    
	    // Captures the full width only on the first activation, while the bar is still unscaled.
	    if (sizeBarWidth == -1f && sizeIncreaseBar != null)
	    	sizeBarWidth = sizeIncreaseBar.pixelWidth;
	   
	    // arrows not visible at first
	    sizeIncreaseArrow1.Deactivate();
	    sizeIncreaseArrow2.Deactivate();
	    
		// Set all lower level popup's off
		//--------------------------------
		showPopup(null);
		
		// showPopup(null) has just made the HUD visible, so it is hidden again until the intro
		// appears.
		hud.visible = false;
		// Invoke finds ShowIntro by its string name, so renaming that method stops the intro
		// without any compile error.
		Invoke("ShowIntro", 1f);
	}
	
	void ShowIntro()
	{
		showPopup(popUp_Intro);
	}
	
	void OnScreenDeactivated()
	{
		AudioFacade.Instance.StopAllSfx();
		AudioFacade.Instance.StopMusic(1f);
	}
	
	void Update()
	{
	    if (currPopup)
	    {
		    // Progress runs 0..1 over the first second after showPopup and then stays at 1.
		    var t = Mathf.Clamp(Time.realtimeSinceStartup - currPopupShowTime, 0f, 1f);
		    currPopup.transform.position = Easing.Ease(Easing.EaseType.Out, t, 1f, HIDDEN_POS, Vector3.zero);
		}
		
		if (doRainbowColours)
		{
			colourTimer += Time.deltaTime;
		    float rainbowTimeNorm = 0f;
		    // Phase offset per letter is half of one colour step: 1/6 × 0.5 ≈ 0.083 of a cycle.
		    var charColourDelta = 1f / rainbowColours.Length * 0.5f;
		    for (int i = 0; i < yowieWordCharArray.Length; i++)
		    {
		    		// Example: colourTimer 0.5 and letter 2 give (0.5 + 0.167) % 1 = 0.667 of the
		    		// way through the rainbow.
		    		rainbowTimeNorm = Mathf.Clamp01((colourTimer + charColourDelta * i) % TIME_TO_COMPLETE_RAINBOW / TIME_TO_COMPLETE_RAINBOW);
			    setColourFromArrayOnGUIObject(yowieWordCharArray[i], rainbowColours, rainbowTimeNorm );
		    }
		}
		
		// Grows the bar each frame; at 0.96 it wraps to 0 and uses up one pass. It stops once no
		// passes remain and the width reaches barwidth. Example: fillCount 1 and barwidth 0.3 fill
		// to 0.96, wrap, then stop near 0.3.
		if (doAnimateXP)
		{
			popUp_FailedBar.width += fillRate;
			if (popUp_FailedBar.width >= 0.96)
			{
				popUp_FailedBar.width = 0f;
				fillCount --;
			}
			
			if (fillCount <= 0 && popUp_FailedBar.width >= barwidth)
			{
				doAnimateXP = false;
			}
		}
	}
	
	// Scene Button/UI events
	private void quit()
	{
		SnappySnacksController.Instance.Quit();
	}

	/// <summary>
	/// play, unpause and nextLevel clear the popup first, so currPopup is null again, which
	/// showPause and showHelp need.
	/// </summary>
	private void play()
	{
		showPopup(null);
		SnappySnacksController.Instance.startGame(0);
	}

	private void unpause()
	{
		showPopup(null);
		SnappySnacksController.Instance.unpause();
	}

	private void nextLevel()
	{
		showPopup(null);
		SnappySnacksController.Instance.nextLevel();
	}
	


	/// <summary>
	/// Each of the n letters owns an equal slice, and letter i lights once (i+1)/n ≤ newDecimal.
	/// Example: 5 letters at 0.45 light letters 0 and 1 and switch the rest off. Letters already
	/// lit are skipped so their colour stays as it is. A full meter turns on the rainbow.
	/// </summary>
	public void yowieMeterChanged(float newDecimal)
	{
	    var charDecimal = 1f / yowieWordCharArray.Length;
	    var thresh = 0f;
	    for (int i = 0; i < yowieWordCharArray.Length; i++)
	    {
		    thresh += charDecimal;
		    if (thresh <= newDecimal)
		    {
			    if (yowieWordCharArray[i].isActuallyActive)
			    	continue;

				// At a full meter the colour comes from the rainbow in Update, so the white reset
				// is skipped.
				if (newDecimal != 1f)
					SnappySnacksHUD.setColourOnGUIObject(yowieWordCharArray[i], Color.white);
			    
				yowieWordCharArray[i].Activate();
		    }
		    else
		    {
			    if (yowieWordCharArray[i].isActuallyActive)
				    yowieWordCharArray[i].Deactivate();
		    }
	    }

		doRainbowColours = newDecimal >= 1f;
	}

	public void levelChanged(int newLevel)
	{
		SnappySnacksHUD.setTextOnObject(this.levelValueText, newLevel.ToString());
	}
	
	public void playerLivesChanged(int newLives)
	{
	    for (int i = 0; i < lives.Length; i++)
	    {
		    // Shows icons 0..newLives-1; zero or a negative value hides them all, and values above
		    // the array length show them all.
		    lives[i].visible = newLives > i;
	    }
	}
	
	public void sizeProgressChanged(float sizeBarRaio)
	{
		if(sizeIncreaseBar == null) return;
		
		lastRatio = sizeBarRaio;
		// The ratio scales the stored full width, not the bar's current width, so repeated calls
		// do not compound.
		sizeIncreaseBar.pixelWidth = sizeBarRaio*sizeBarWidth;
		sizeIncreaseBar.PollBounds();
	}

	public void setSizeIncreaseArrows(float arrowDecimal1, float arrowDecimal2)
	{
		if (sizeIncreaseBar == null)
			return;
		
	    var barPixelOffsetX = sizeIncreaseBar.pixelOffsetX;
	    var barPixelWidth = sizeBarWidth;
	    var arrowPixelWidth = 0f;
	
	    if (sizeIncreaseArrow1 != null)
	    {
		    sizeIncreaseArrow1.Activate();
		    arrowPixelWidth = sizeIncreaseArrow1.pixelWidth;
		    // Centres the arrow on that fraction of the bar: a bar at x 10, 200 px wide, fraction
		    // 0.25 and a 20 px arrow give 10 + 50 − 10 = 50.
		    sizeIncreaseArrow1.pixelOffsetX = barPixelOffsetX + barPixelWidth * arrowDecimal1 - arrowPixelWidth * 0.5f;
		    sizeIncreaseArrow1.PollBounds();
		}

	    if (sizeIncreaseArrow2 != null)
	    {
		    sizeIncreaseArrow2.Activate();
		    arrowPixelWidth = sizeIncreaseArrow2.pixelWidth;
		    sizeIncreaseArrow2.pixelOffsetX = barPixelOffsetX + barPixelWidth * arrowDecimal2 - arrowPixelWidth * 0.5f;
		    sizeIncreaseArrow2.PollBounds();
		}
	}
	
	/// <summary>
	/// Target fill is the player's progress inside the current level's XP range. Example: levels
	/// needing 60 and 100 XP with 80 XP give 20/40 = 0.5. Progress is raised to at least 1, a zero
	/// range gives 0, and at MAX_LEVEL no animation runs.
	/// </summary>
	public void SetXPBar(GUIEd_Object bar)
	{
		if (bar != null)
		{
			var xpRangeForLevel = GameDefines.GlobalDefines.getLevelXP(Ranger.Instance.level) - GameDefines.GlobalDefines.getLevelXP(Ranger.Instance.level - 1);
			var currentLevelXp = Ranger.Instance.xp - GameDefines.GlobalDefines.getLevelXP(Ranger.Instance.level - 1);
			if (currentLevelXp < 1)
				currentLevelXp = 1;
	
			bar.width = 0;
			
			doAnimateXP = Ranger.Instance.level < GameDefines.GlobalDefines.MAX_LEVEL;
			barwidth = xpRangeForLevel == 0? 0f : (float) currentLevelXp / (float) xpRangeForLevel;
		}
	}
	
	//
	// POP UPS
	//-----------------------------------------------------------------
	public void showComplete()
	{
			
			// Stores the level number of the entry after endLevel as game data and shows the entry
			// after level as reached, so levels needs an element at index+1.
			popUp_Complete.transform.position = new Vector3(0f, 0f, 0f);
			
			Ranger.Instance.UpdateGameData(GAME_ID, SnappySnacksController.Instance.levels[SnappySnacksController.Instance.endLevel + 1].levelNumber);
			
			setTextOnObject(this.levelReached, "" + SnappySnacksController.Instance.levels[SnappySnacksController.Instance.level+1].levelNumber);
			setTextOnObject(this.levelBest, "" + Ranger.Instance.GetGameData(GAME_ID));
			
			showPopup(popUp_Complete);
	}
	
	public void showFailed()
	{
			// Rewards come from endLevel. The web save is sent asynchronously and its callbacks
			// only log, while the local Ranger updates run whatever the save result.
			var endCrystalsEarned   = GameDefines.GlobalDefines.getCrystalsForLevel(SnappySnacksController.Instance.endLevel);
			var endXpEarned         = GameDefines.GlobalDefines.getXPForLevel(SnappySnacksController.Instance.endLevel);
			var prevLevel 			= Ranger.Instance.level;
			
			// set text
			setTextOnObject(endCrystals, "" + endCrystalsEarned);
			setTextOnObject(endXp, "+" + endXpEarned);
			
			// let the web service know about the completed level
			Facades<WebServiceFacade>.Instance.saveGame((arg) => onSaveValid(arg), () => onSaveFail(), Ranger.Instance, GAME_ID, SnappySnacksController.Instance.levels[SnappySnacksController.Instance.endLevel].levelNumber, endCrystalsEarned, endXpEarned);
			
			Ranger.Instance.UpdateCrystalsEarned(endCrystalsEarned, GAME_ID);
			Ranger.Instance.UpdateXP(endXpEarned, GAME_ID);
			
			Ranger.Instance.UpdateGameData(GAME_ID, SnappySnacksController.Instance.levels[SnappySnacksController.Instance.endLevel].levelNumber);
			
			
			var nowLevel = Ranger.Instance.level;
			
			// Example: an XP award that takes Ranger from level 4 to 5 gives 1 extra full pass of
			// the bar.
			fillCount = nowLevel - prevLevel;
			
			SetXPBar(popUp_FailedBar);
			
			showPopup(popUp_Failed);
	}
	
	private void onSaveValid(string suggestion)
	{
		Debug.Log("SAVE GAME: valid");
	}

	private void onSaveFail()
	{
		Debug.Log("SAVE GAME: unable to save your score at this time");
	}
	
	public void showPause()
	{
		// Ignored while any popup is open; a tutorial flag sends the request to the help popup
		// instead.
		if (currPopup == null)
		{
			if (Tutorial.Instance != null && Tutorial.Instance.IsActive && Tutorial.Instance.IsFlagSet("SHOW_HELP_ON_PAUSE"))
			{
				showHelp();
			}
			else
			{
				showPopup(popUp_Pause);
				SnappySnacksController.Instance.pause();
			}
		}
	}

	public void showHelp()
	{
		if (currPopup == null)
		{
			showPopup(popUp_Help);
			SnappySnacksController.Instance.pause();
		}
	}
	
	/// <summary>
	/// Makes at most one popup visible; null hides them all. The HUD is hidden only for the intro,
	/// and the letter popup goes with intro, complete and failed. Bonus text and the pause button
	/// show only when no popup is open, and the mute button follows the HUD.
	/// </summary>
	void showPopup(GUIEd_Object popup)
	{
		currPopup = popup;

		popUp_Intro.visible = (popup == popUp_Intro);
		popUp_Complete.visible = (popup == popUp_Complete);
		popUp_Failed.visible = (popup == popUp_Failed);
		popUp_Pause.visible = (popup == popUp_Pause);
		popUp_Help.visible = (popup == popUp_Help);

		hud.visible = (popup != popUp_Intro);
		
		yowiePopup.visible = (popup == popUp_Intro || popup == popUp_Complete || popUp_Failed == popup); 
		
		currPopupShowTime = Time.realtimeSinceStartup;
		
		// Off screen
		//-----------
		if (currPopup)
		{
			currPopup.transform.position = HIDDEN_POS;
			bonusText.visible = false;
			pauseButton.visible = false;
		}
		else
		{
			bonusText.visible = true;
			pauseButton.visible = true;
		}
		
		// Control audio icon
		this.muteButton.visible = hud.visible;
		if (muteButton.visible)
		  SetMuteIcon();
	}

    void SetMuteIcon()
    {
        // The muted state shows the "off" icon; each icon is optional.
        var bEnabled = AudioFacade.Instance.muted;
        if (iconAudioOff != null) iconAudioOff.visible = bEnabled;
        if (iconAudioOn != null) iconAudioOn.visible = !bEnabled;
    }

	/// <summary>
	/// Toggles the mute state and refreshes the icons; it does nothing if there is no audio facade.
	/// </summary>
	void onMute()
	{
	    if (AudioFacade.Instance != null)
		{
		    var bEnabled = AudioFacade.Instance.muted;
		    AudioFacade.Instance.muted = !bEnabled;
		    SetMuteIcon();
		}
	}
}
