/*
 * Copies game manager state into HUD widgets every frame: life icons, level number, progress bar,
 * pickup count, bonus letters, and a countdown driven by TrackManager. Text widgets refresh only
 * when a cached value changes. The caches are set back to -1 on activation so the first frame
 * refreshes them all. The HUD also runs a rainbow cycle on the bonus letters, toggles mute, and
 * follows pause, game-over and level-end links.
 */
using UnityEngine;
using LitJson;

public class SelrorelRacerHUD : ScreenBase
{
	public static SelrorelRacerHUD Instance;
	
	public GUIEd_Object[] lives;
	public GUIEd_Object[] bonusLetters;
	public GUIEd_Object[] countdown;
	public GUIEd_Object levelBar;
	public GUIEd_Object levelNumText;
	public GUIEd_Object iconAudioOn;
	public GUIEd_Object iconAudioOff;
	public GUIEd_Object coinLbl;
	
	#region CONSTANTS
	
	private const float TIME_TO_COMPLETE_RAINBOW = 1;
	
	#endregion CONSTANTS
	
	#region PRIVATE MEMBERS
	
	/// <summary>
	/// GameOver and Instructions set this before starting play. Update clears it once the countdown
	/// is done.
	/// </summary>
	public static bool DO_COUNTDOWN_FLAG = false;
	
	private static Color[] rainbowColours = new Color[] {
		Color.red,
		Color.Lerp(Color.red, Color.yellow, 0.5f),
		Color.yellow,
		Color.green,
		Color.blue,
		Color.Lerp(Color.blue, Color.red, 0.5f)
	};
	
	private bool doRainbowColours = false;
	private float colourTimer = 0;
	
	private int lastCoins = -1;
	
	///SelrorelRacerGameManager Level
	private int lastLevelNum = -1;

	private float levelBarMax;	
	
	/// SelrorelRacerGameManager Level Bonus
	private int lastBonus = -1;
	
	#endregion PRIVATE MEMBERS
	 
	#region Properties
	public bool isDoingRainbow { get { return doRainbowColours; } }

	#endregion
	
	#region INHERITANCE & LOGIC
	
	private void Awake()
	{
		Instance = this;
		
		screen.onScreenActivated	= OnScreenActivated;
		screen.onRefresh			= OnScreenRefreshed;
		screen.onScreenDeactivated	= OnScreenDeactivated;
	
		if(levelBar != null)
		{
			// The designer width is the full bar, which Update scales by level progress in the 0
			// to 1 range.
			levelBarMax = levelBar.width;
		}
		setGUIObjectVisibilityInArray(countdown, -1);
	}

	private void OnScreenRefreshed()
	{
	}

	private void OnScreenActivated( JsonData locationData, string link, JsonData linkData )
	{
		if(SelrorelRacerGameManager.Instance != null && SelrorelRacerGameManager.Instance.isPlayingGame)
		{
			// Play resumes when the HUD comes back during a game, for example after the pause
			// screen.
			SelrorelRacerGameManager.Instance.resumeGameplay();	
		}
		
		SetMuteIcon();
		
		// -1 never matches a real value, so every cached widget refreshes on the next frame.
		lastCoins = -1;
		lastLevelNum = -1;
		lastBonus = -1;
	}

	private void OnScreenDeactivated()
	{
	}
	
	private void Update()
	{		
		if(SelrorelRacerGameManager.Instance == null || TrackManager.Instance == null){return;}
		
		for(int i = 0; i < lives.Length; i++)
		{
			// A null icon ends the whole Update for this frame, so the widgets after it are not
			// refreshed either.
			if(lives[i] == null){return;}
			
			// Icon i shows while numLives > i. For example, with 2 lives, icons 0 and 1 are
			// visible.
			if(lives[i].isVisible != SelrorelRacerGameManager.Instance.numLives > i)
			{
				lives[i].isVisible = SelrorelRacerGameManager.Instance.numLives > i;		
			}
		}
		
		// Level Count
		if(SelrorelRacerGameManager.Instance.isPlayingGame && lastLevelNum != SelrorelRacerGameManager.Instance.gameLevel)
		{
			levelNumText.textid = SelrorelRacerGameManager.Instance.level.ToString();
			levelNumText.PollTextProperties();
			lastLevelNum = SelrorelRacerGameManager.Instance.level;
		}
		
		levelBar.width = levelBarMax * SelrorelRacerGameManager.Instance.getLevelProgress();
		
		if(coinLbl != null && lastCoins != SelrorelRacerGameManager.Instance.pickupsCollected)
		{
			lastCoins = SelrorelRacerGameManager.Instance.pickupsCollected;
			coinLbl.textid = SelrorelRacerGameManager.Instance.pickupsCollected.ToString();
			coinLbl.PollTextProperties();
		}
		
		if(doRainbowColours)
		{
			colourTimer += Time.deltaTime;
			
			float percent = 0;
			// The interval is 1/6 × 0.5 ≈ 0.083 s, which staggers the letters along the cycle. For
			// example, letter 2 at a timer of 0.9 gets (0.9 + 0.167) % 1 ≈ 0.067.
			float interval = (1 / (float)rainbowColours.Length) * 0.5f;
			for(int i = 0; i < bonusLetters.Length; i++)
			{	
				percent = Mathf.Clamp01(((colourTimer + (interval * i))%TIME_TO_COMPLETE_RAINBOW) / TIME_TO_COMPLETE_RAINBOW);
				ScreenBase.setColourFromArrayOnGUIObject(bonusLetters[i], rainbowColours, percent);
			}
		}
		else if(lastBonus != SelrorelRacerGameManager.Instance.afterburner)
		{
			// The afterburner value goes to the bonus letters only when it changes and no rainbow
			// is running.
			lastBonus = SelrorelRacerGameManager.Instance.afterburner;
			setGUIObjectArrayVisibility(bonusLetters, lastBonus);
		}
		
		if(DO_COUNTDOWN_FLAG)
		{
			// The countdown ends when roughIn drops below 2. Otherwise it shows entry roughIn − 2,
			// fully opaque in the first half of the track and then fading linearly. For example,
			// at progress 0.75 the alpha is 0.5.
			if(TrackManager.Instance.roughIn < 2)
			{
				DO_COUNTDOWN_FLAG = false;
				setGUIObjectVisibilityInArray(countdown, -1);
			}
			else
			{
				float alpha = TrackManager.Instance.trackProgressDecimal < 0.5f ? 1 : 1 - (TrackManager.Instance.trackProgressDecimal - 0.5f) * 2;
				setGUIObjectVisibilityInArrayWithAlpha(countdown, TrackManager.Instance.roughIn - 2, alpha);
			}
		}
	}
	
	#endregion
	
	private void SetMuteIcon()
	{
		bool isMuted = AudioFacade.Instance.muted;
		if(iconAudioOff != null) iconAudioOff.visible = isMuted;
		if(iconAudioOn != null) iconAudioOn.visible = !isMuted;
	}
	
	#region EVENTS & COMMANDS

	private void onMute(){
		if (AudioFacade.Instance != null)
		{
			AudioFacade.Instance.muted = !AudioFacade.Instance.muted;
			SetMuteIcon();
		}
	}
	
	private void showPause()
	{
		if(SelrorelRacerGameManager.Instance != null)
		{
			SelrorelRacerGameManager.Instance.pauseGame();
		}
		// This makes Instructions show the hut and continue buttons instead of play when it opens
		// as the pause screen.
		SelrorelRacerInstructions.DO_SHOW_HUT_BUTTON_FLAG = true;
		Facades<FlowFacade>.Instance.FollowLink("Pause");
	}
	
	public void startRainbow()
	{
		doRainbowColours = true;
		
		setGUIObjectArrayVisibility(bonusLetters, 5);
	}
	
	public void stopRainbow()
	{
		doRainbowColours = false;
		
		setGUIObjectArrayVisibility(bonusLetters, 0);
		for(int i = 0; i < bonusLetters.Length; i++)
		{
			setColourOnGUIObject(bonusLetters[i], Color.white);
		}
	}
	
	public void gameOver()
	{
		Facades<FlowFacade>.Instance.FollowLink("GameOver");
	}
	
	public void endOfLevel()
	{
		// Stopping the rainbow first resets the letters to white before the level-over screen.
		stopRainbow();
	
		Facades<FlowFacade>.Instance.FollowLink("LevelOver");
	}
	#endregion
}
