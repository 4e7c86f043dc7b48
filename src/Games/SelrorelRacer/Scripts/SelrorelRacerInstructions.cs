/*
 * Drives the instructions screen, which also serves as the pause screen. A static flag set by the
 * HUD's showPause picks the play button or the hut and continue buttons, and activation uses up
 * the flag. play starts a game only if none is running and always follows the Start link, so
 * unpause resumes through the same path.
 */
using UnityEngine;
using LitJson;

public class SelrorelRacerInstructions : ScreenBase
{
	public static SelrorelRacerInstructions Instance;
	
	public GUIEd_Object webInstructions;
	public GUIEd_Object mobileInstructions;
	public GUIEd_Object playButton;
	public GUIEd_Object hutButton;
	public GUIEd_Object continueButton;
	
	public static bool DO_SHOW_HUT_BUTTON_FLAG = false;
	
	private void Awake()
	{
		Instance = this;
		
		screen.onScreenActivated	= OnScreenActivated;
		screen.onRefresh 			= OnScreenRefreshed;
		screen.onScreenDeactivated	= OnScreenDeactivated;
	}

	private void OnScreenRefreshed()
	{
	}

	private void OnScreenActivated( JsonData locationData, string link, JsonData linkData )
	{
		setVisibilityOnObject(webInstructions, false);
		setVisibilityOnObject(mobileInstructions, true);	
		setVisibilityOnObject(playButton, !DO_SHOW_HUT_BUTTON_FLAG);	
		setVisibilityOnObject(hutButton, DO_SHOW_HUT_BUTTON_FLAG);	
		setVisibilityOnObject(continueButton, DO_SHOW_HUT_BUTTON_FLAG);	
		// Clearing the flag means the next normal opening shows the play button again.
		DO_SHOW_HUT_BUTTON_FLAG = false;
	}

	private void OnScreenDeactivated()
	{
	}
		
	private void quit()
	{
		// Time scale goes back to 1 before leaving, along with the frame rate and audio resets.
		Time.timeScale = 1;
		
		Application.targetFrameRate = 30;
		
		AudioFacade.Instance.StopAllSfx();
		AudioFacade.Instance.StopMusic(1);
		Facades<AudioFacade>.Instance.musicSpeed = 1;
		Facades<FlowFacade>.Instance.FollowLink("BackToHUB");		
	}
	
	private void unpause()
	{
		play();
	}

	private void play()
	{
		// The countdown is requested only for a fresh start, so unpausing skips it.
		if(SelrorelRacerGameManager.Instance != null && !SelrorelRacerGameManager.Instance.isPlayingGame)
		{
			Debug.Log("SelrorelRacerInstructions: Starting game!");	
			SelrorelRacerGameManager.Instance.startGame();
			SelrorelRacerHUD.DO_COUNTDOWN_FLAG = true;
		}
		Facades<FlowFacade>.Instance.FollowLink("Start");	
	}
}
