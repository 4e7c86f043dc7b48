/*
 * Drives the Fruit Flinger in-game heads-up display by polling FruitFlingerGameManager.Instance
 * every frame for level, level progress, bonus count and remaining time, and updating GUIEd
 * objects to match. Other game code reaches this HUD through the static Instance to trigger
 * effects: startTimePenalty arms a one-second red flash with a floating penalty notice, and
 * startRainbow and stopRainbow switch a cycling colour wave across the bonus letters on and off.
 * Activation clears the cached level and bonus, so the next Update redraws both. Pause, game over
 * and level end are passed to the flow system as named links.
 */
using UnityEngine;
using Highwire.FlowSystem;
using Highwire.FlowUtil;
using System.Collections.Generic; // needed for the List<> type
using LitJson;


public class FruitFlingerHUD : ScreenBase
{

	private const float TIME_TEXT_DEFAULT_SCALE = .005f;
	private const float TIME_TEXT_EMPHASIS_SCALE = .0085f;
	private const float TIME_PENALTY_DISPLAY_TIME = 1;
	/// <summary>
	/// Fraction of the full bar width the level bar gains per second, so filling from empty to full
	/// takes 5 seconds.
	/// </summary>
	private const float PROGRESS_DECIMAL_WIDTH_PER_SECOND = 0.2f;

	private const float TIME_TO_COMPLETE_RAINBOW = 1; // seconds

	public static FruitFlingerHUD Instance;

	public GUIEd_Object[] bonusLetters;
	public GUIEd_Object[] countdown;
	public GUIEd_Object timeLbl;
	public GUIEd_Object levelBar;

	public GUIEd_Object levelNumText;

	public GUIEd_Object iconAudioOn;
	public GUIEd_Object iconAudioOff;

	public GUIEd_Object penaltyNotice;


	/// <summary>
	/// Set to true by FruitFlingerInstructions.Play when a new game starts.
	/// </summary>
	public static bool DO_COUNTDOWN_FLAG = false;
	
	static Color[] rainbowColours = new Color[]
	{
		Color.red, 
		Color.Lerp(Color.red, Color.yellow, 0.5f), 
		Color.yellow,
		Color.green,
		Color.blue,
		Color.Lerp(Color.blue, Color.red, 0.5f),
	};

	float timePenaltyTimer = 0;
	float colourTimer = 0;

	private float levelBarMax;

	private bool doRainbowColours;
	private Color midRainbow = Color.white;

	public bool isDoingRainbow { get { return doRainbowColours; } }
	/// <summary>
	/// Colour of the middle bonus letter while the rainbow runs, and white otherwise.
	/// </summary>
	public Color currentRainbowColour { get { return doRainbowColours? midRainbow : Color.white; } }

	
	/// <summary>
	/// The -1 value never matches a real level or bonus count, so the first Update after activation
	/// always redraws both.
	/// </summary>
	int lastLevelNum = -1;
	int lastBonus = -1;
	
	void Awake()
	{
		Instance = this;
		
		screen.onScreenActivated = OnScreenActivated;
		screen.onRefresh = OnScreenRefreshed;
		
		screen.onScreenDeactivated = OnScreenDeactivated;
		
		// The bar's authored width is captured once and used as the 100% width that progress
		// scales.
		if(levelBar != null) levelBarMax = levelBar.width;
	
	}
	
	void OnScreenRefreshed()
	{

	}
	
	void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		SetMuteIcon();
		lastLevelNum = -1;
		lastBonus = -1;
		ScreenBase.setGUIObjectVisibilityInArray(countdown, -1);
	}
	
	void OnScreenDeactivated(){
		

	}
	
	void Update()
	{
		
		if(FruitFlingerGameManager.Instance == null) return;
		
		if(FruitFlingerGameManager.Instance.isPlayingGame && lastLevelNum != FruitFlingerGameManager.Instance.level)
		{
			levelNumText.textid = FruitFlingerGameManager.Instance.level.ToString();
			levelNumText.PollTextProperties();
			
			lastLevelNum = FruitFlingerGameManager.Instance.level;
		}
		
		float targetWidth = levelBarMax * FruitFlingerGameManager.Instance.getLevelProgress();
		
		if(levelBar.width != targetWidth)
		{
			
			// The bar moves toward the target at a fixed rate and is capped at it. For example, a
			// 400-wide bar gains 400 * 0.2 * 0.05 = 4 units in a 0.05 s frame. If the target is
			// below the current width, Min snaps the bar straight down to the target.
			levelBar.width = Mathf.Min( levelBar.width + levelBarMax * PROGRESS_DECIMAL_WIDTH_PER_SECOND * Time.deltaTime, targetWidth );
		}
		

		if(doRainbowColours)
		{
			
			colourTimer += Time.deltaTime;
			
			float alpha = 0;
			
			// Each letter is offset by (1/6) * 0.5 = 1/12 of a second in the cycle, so
			// neighbouring letters sit half a colour band apart.
			float deltaTime = (1f/rainbowColours.Length) * 0.5f; // let's try making them go in twos
			
			for(int i=0;i<bonusLetters.Length;i++)
			{
				// This is letter i's position in the one-second cycle, from 0 to 1. For example,
				// at colourTimer 0.9, letter 2 gets (0.9 + 0.1667) % 1 = 0.0667.
				alpha = Mathf.Clamp01( ((colourTimer+deltaTime*i) % TIME_TO_COMPLETE_RAINBOW) / TIME_TO_COMPLETE_RAINBOW );
				setColourFromArrayOnGUIObject(bonusLetters[i], rainbowColours, alpha );
				
				// The middle letter supplies the colour exposed as currentRainbowColour; with 5
				// letters this is index 2.
				if(i == Mathf.FloorToInt(bonusLetters.Length *.5f)) midRainbow = bonusLetters[i].topLeft;
				
			}
			
		}
		else if(lastBonus != FruitFlingerGameManager.Instance.bonus)
		{
			// Bonus letters are re-shown only when no rainbow is running and the game's bonus
			// count differs from the last one drawn.
			lastBonus = FruitFlingerGameManager.Instance.bonus;
			setBounusLetterVisibility( lastBonus );
		}


		if(timeLbl != null)
		{
			if(timePenaltyTimer > 0)
			{
				timePenaltyTimer -= Time.deltaTime;
				
				// progress rises from 0 to 1 as the penalty timer runs down, which fades the label
				// from red to white and shrinks it from emphasis scale to default scale.
				float progress = 1-Mathf.Clamp01(timePenaltyTimer/TIME_PENALTY_DISPLAY_TIME);
				ScreenBase.setColourOnGUIObject( timeLbl, Color.Lerp( Color.red, Color.white, progress ) );
				timeLbl.textscale = Mathf.Lerp(TIME_TEXT_EMPHASIS_SCALE, TIME_TEXT_DEFAULT_SCALE, progress);
				
				// time penalty text float
				
				float penaltyAlpha = 1-Mathf.Max(progress - .5f, 0) * 2;
				
				// penaltyAlpha stays at 1 for the first half of the display and falls to 0 over
				// the second half; for example, progress 0.75 gives 0.5.
				if( penaltyNotice != null )
				{
					if( !penaltyNotice.isVisible ) 
					{
						ScreenBase.setVisibilityOnObject( penaltyNotice, true );
						// The text is set only when the notice first appears, and it shows the
						// negated wrong-basket penalty constant.
						ScreenBase.setTextOnObject(penaltyNotice, (-FruitFlingerGameManager.TIME_PENALTY_FOR_WRONG_BASKET).ToString());
					}
					
					Vector3 pos =  penaltyNotice.transform.position ;
					// The notice starts a tenth of the screen height below zero on y and rises to
					// 0 as it fades out.
					pos.y =   Screen.height * -0.1f* penaltyAlpha;
					
					penaltyNotice.transform.position = pos;
					
					ScreenBase.setAlphaOnGUIObject( penaltyNotice, penaltyAlpha );
				}
				
			}
			else if( penaltyNotice != null && penaltyNotice.isVisible ) ScreenBase.setVisibilityOnObject( penaltyNotice, false );
			
			// Remaining time is floored to whole seconds and clamped at 0, so 12.7 shows 12 and
			// -0.3 shows 0.
			ScreenBase.setTextOnObject(timeLbl, Mathf.Max( 0, Mathf.FloorToInt(FruitFlingerGameManager.Instance.getTimeRemaining())).ToString());
		}
	}
	
	/// <summary>
	/// Shows the first numToShow letters and hides the rest. Null entries are skipped, and
	/// isVisible is written only when the value changes.
	/// </summary>
	void setBounusLetterVisibility(int numToShow)
	{
		for(int i=0;i<bonusLetters.Length;i++)
		{
			if(bonusLetters[i] == null) continue;
			
			bool isVisble = i < numToShow;
			
			if(isVisble != bonusLetters[i].isVisible) bonusLetters[i].isVisible = isVisble;
			
		}
	}

	void SetMuteIcon()
	{
		bool isAudioOff = AudioFacade.Instance.muted;
		
		if( iconAudioOff != null ) iconAudioOff.visible = isAudioOff;
		if( iconAudioOn != null )  iconAudioOn.visible = !isAudioOff;
	}
	
	void onMute()
	{
		if( AudioFacade.Instance != null )
		{
			AudioFacade.Instance.muted = !AudioFacade.Instance.muted;
			SetMuteIcon();
		}
	}
	
	void showPause()
	{
		FruitFlingerGameManager.Instance.pauseGame();
		
		// Makes the next activation of the instructions screen show the hut and continue buttons
		// instead of the Play button.
		FruitFlingerInstructions.DO_SHOW_HUT_BUTTON_FLAG = true;
		
		FlowFacade.Instance.FollowLink("Pause");

	}
	
	public void startTimePenalty()
	{
		timePenaltyTimer = TIME_PENALTY_DISPLAY_TIME;
	}
	
	public void startRainbow()
	{
		doRainbowColours = true;
		// The rainbow shows five letters, whatever the current bonus count is.
		setBounusLetterVisibility( 5 );
	}
	
	public void stopRainbow()
	{

		doRainbowColours = false;
		setBounusLetterVisibility(0);
		for(int i=0;i<bonusLetters.Length;i++) ScreenBase.setColourOnGUIObject(bonusLetters[i], Color.white);
		
	}

	public void gameOver()
	{
		FlowFacade.Instance.FollowLink("GameOver");
	}

	public void endOfLevel()
	{
		FlowFacade.Instance.FollowLink("LevelOver");
	}

}
