/*
 * Shows the end-of-game screen. On activation it works out the crystals and XP for the finished
 * level and shows them. It then sends a save request, applies the rewards to Ranger, and sets up
 * an XP bar that Update animates. Quit and play handlers reset audio or restart the game before
 * following flow links.
 */
using UnityEngine;
using LitJson;
using GameDefines;

public class SelrorelRacerGameOver : ScreenBase
{
	public static SelrorelRacerGameOver Instance;
	
	public GUIEd_Object endCrystalsLbl;
	public GUIEd_Object endXpLbl;
	public GUIEd_Object xpBar;
	
	#region CONSTANTS

	private const float XP_BAR_FILL_RATE = 0.02f;

	#endregion

	#region PRIVATE MEMBERS

	private float fillCount = 0.0f;
	private float barwidth;
	
	private bool doAnimateXP = false;
	private const float XP_MOD = 100f;
	
	private const float PICKUP_MOD = 0.01f;
	
	#endregion
	
	#region INHERITANCE & LOGIC
	
	private void Awake()
	{
		Instance = this;
		
		screen.onScreenActivated	= OnScreenActivated;
		screen.onRefresh = OnScreenRefreshed;
		
	}

	private void OnScreenRefreshed()
	{
	}

	private void OnScreenActivated( JsonData locationData, string link, JsonData linkData )
	{
		int gameLevel = SelrorelRacerGameManager.Instance.level - 1;
		int crystalsEarned =  GlobalDefines.getCrystalsForLevel(gameLevel);
		int xpEarned =  GlobalDefines.getXPForLevel(gameLevel);
		// Ranger.level is read before and after the updates. The difference is the number of
		// level-ups, and each one becomes a full bar sweep.
		int currentRankXP = Ranger.Instance.level;
		
		
		setTextOnObject(endCrystalsLbl, "" + crystalsEarned);
		setTextOnObject(endXpLbl, "+" + (xpEarned));
		
		// The save callbacks only log, and the local Ranger updates go ahead whatever the save
		// outcome.
		Facades<WebServiceFacade>.Instance.saveGame(onSaveValid, onSaveFail, Ranger.Instance, "SelrorelRacer", gameLevel, crystalsEarned, xpEarned);		
		
		Ranger.Instance.UpdateCrystalsEarned(crystalsEarned, "SelrorelRacer");
		Ranger.Instance.UpdateXP(xpEarned, "SelrorelRacer");
		Ranger.Instance.UpdateGameData("SelrorelRacer",gameLevel);
		
		int newRankXP = Ranger.Instance.level;
		
		fillCount = newRankXP - currentRankXP;
		
		SetXPBar(xpBar);
	}

	// Update is called once per frame
	void Update ()
	{
		updateXpBar();
	}
	
	private void updateXpBar()
	{
		if(!doAnimateXP || xpBar == null)
		{
			return;
		}
		
		// The bar grows 0.02 per frame, so it depends on frame rate. At 0.96 it wraps to zero and
		// uses up one level-up. For example, with fillCount 1 and barwidth 0.4, there is a
		// 48-frame sweep, then it stops 20 frames after the wrap.
		xpBar.width += XP_BAR_FILL_RATE;
	
		if(xpBar.width >= 0.96)
		{
			xpBar.width = 0;
			fillCount--;
		}
		if(fillCount <= 0 && xpBar.width >= barwidth)
		{
			doAnimateXP = false;
		}
	}
	
	#endregion 
	
	#region EVENTS & COMMANDS
	
	private void onSaveValid( string suggestion )
	{
		Debug.Log("SelrorelRacerGameOver: Save Vaild.");
	}
	
	private void onSaveFail()
	{
		Debug.Log("SelrorelRacerGameOver: Unable to save your score at this time.");	
	}
	
	/// <summary>
	/// Sets the target fraction of the current level. For example, with thresholds of 100 and 250
	/// and xp 160, the target is 60 / 150 = 0.4. At least 1 XP counts, a zero-size level gives 0,
	/// and there is no animation at MAX_LEVEL.
	/// </summary>
	public void SetXPBar(GUIEd_Object bar)
	{
		if(bar== null) return;
		
		int levelsize = GlobalDefines.getLevelXP(Ranger.Instance.level) - GlobalDefines.getLevelXP(Ranger.Instance.level-1);
		int currentLevelXp = Ranger.Instance.xp - GlobalDefines.getLevelXP(Ranger.Instance.level -1);
		if(currentLevelXp <1) currentLevelXp = 1;

		bar.width = 0;
		doAnimateXP = (Ranger.Instance.level < GlobalDefines.MAX_LEVEL);
		barwidth = (levelsize == 0)?0:(float)currentLevelXp / levelsize;
	}
	
	private void quit()
	{
		Application.targetFrameRate = 30;
		
		AudioFacade.Instance.StopAllSfx();
		AudioFacade.Instance.StopMusic(1);
		Facades<AudioFacade>.Instance.musicSpeed = 1;
		Facades<FlowFacade>.Instance.FollowLink("BackToHUB");	
	}

	/// <summary>
	/// Starts up a new level.
	/// </summary>
	private void play()
	{
		if(SelrorelRacerGameManager.Instance != null)
		{
			Debug.Log("SelrorelRacerGameOver: Starting game!");	
			SelrorelRacerGameManager.Instance.startGame();
		}
		// This is set even without a manager, so the HUD shows the countdown when it returns.
		SelrorelRacerHUD.DO_COUNTDOWN_FLAG = true;
		Facades<FlowFacade>.Instance.FollowLink("TryAgain");	
	}
	
	#endregion
}
