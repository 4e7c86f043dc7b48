/*
 * Runs the Fruit Flinger instructions screen, which also serves as the pause menu. On activation,
 * a static flag decides whether a fresh-start Play button or the hut and continue buttons appear.
 * The button handlers start, resume or quit the game through FruitFlingerGameManager and named
 * flow links. Mobile instructions are shown and web instructions hidden on every activation.
 */
using UnityEngine;
using Highwire.FlowSystem;
using Highwire.FlowUtil;
using System.Collections.Generic; // needed for the List<> type
using LitJson;


public class FruitFlingerInstructions : ScreenBase
{
	public static FruitFlingerInstructions Instance;
	
	public static bool DO_SHOW_HUT_BUTTON_FLAG = false;
	public GUIEd_Object webInstructions;
	public GUIEd_Object mobileInstructions;
	public GUIEd_Object playButton;
	public GUIEd_Object hutButton;
	public GUIEd_Object continueButton;
	
	
	public bool isLast;
	
	void Awake()
	{
		Instance = this;
		
		screen.onScreenActivated = OnScreenActivated;
		screen.onRefresh = OnScreenRefreshed;
		
		screen.onScreenDeactivated = OnScreenDeactivated;
	}
	
	void OnScreenRefreshed()
	{
		
	}
	
	void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		ScreenBase.setVisibilityOnObject(webInstructions, false);
		ScreenBase.setVisibilityOnObject(mobileInstructions, true);
		// FruitFlingerHUD.showPause sets this flag. It is read here and then cleared, so a later
		// activation falls back to the Play button.
		ScreenBase.setVisibilityOnObject(playButton, !DO_SHOW_HUT_BUTTON_FLAG);
		ScreenBase.setVisibilityOnObject(hutButton, DO_SHOW_HUT_BUTTON_FLAG);
		ScreenBase.setVisibilityOnObject(continueButton, DO_SHOW_HUT_BUTTON_FLAG);
		DO_SHOW_HUT_BUTTON_FLAG = false;
		
		
	}
	
	void OnScreenDeactivated()
	{

	}
	
	void Quit()
	{
		// Restores a time scale of 1, a 30 fps frame target and normal music speed, and stops all
		// audio, before returning to the hub.
		Time.timeScale = 1;
		Application.targetFrameRate = 30;
		
		AudioFacade.Instance.StopAllSfx();
		AudioFacade.Instance.StopMusic();
		Facades<AudioFacade>.Instance.musicSpeed = 1;
		
		FlowFacade.Instance.FollowLink("BackToHUB");
	}
	
	void Unpause()
	{
		// The game is resumed only if it is not already playing, but the Start link is followed
		// either way.
		if(FruitFlingerGameManager.Instance != null && !FruitFlingerGameManager.Instance.isPlayingGame)
		{
			Debug.Log("FruitFlingerInstructions: Resume game!");
			
			FruitFlingerGameManager.Instance.resumeGameplay();
			
		}
		FlowFacade.Instance.FollowLink("Start");
	}
	
	void Play()
	{
		// The game is reset, started at level 1 and the HUD countdown flag raised only when no
		// game is in progress.
		if(FruitFlingerGameManager.Instance != null && !FruitFlingerGameManager.Instance.isPlayingGame)
		{
			Debug.Log("FruitFlingerInstructions: Starting game!");
			
			FruitFlingerGameManager.Instance.reset();
			FruitFlingerGameManager.Instance.startGame(1);
			
			FruitFlingerHUD.DO_COUNTDOWN_FLAG = true;
		}
		FlowFacade.Instance.FollowLink("Start");
		
	}
			
	void Continue()
	{
		FlowFacade.Instance.FollowLink("Continue");
	}
}
