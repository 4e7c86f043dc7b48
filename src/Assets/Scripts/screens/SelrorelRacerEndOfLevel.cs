using UnityEngine;
using LitJson;

public class SelrorelRacerEndOfLevel : ScreenBase
{

	public static SelrorelRacerEndOfLevel Instance;

	// UI Labels
	public GUIEd_Object levelReached;
	public GUIEd_Object levelBest;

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
		// Done like this so that it's clear the difference between the Level as an index, and the actual Level to report to the user
		int reportedLevelReachedIndex = SelrorelRacerGameManager.Instance.level + 1; // level variable is index, and we need the reported level
		Ranger.Instance.UpdateGameData("SelrorelRacer", reportedLevelReachedIndex);

		// Pass through values to the display
		setTextOnObject(levelReached, "" + reportedLevelReachedIndex);
		setTextOnObject(levelBest, "" + Ranger.Instance.GetGameData("SelrorelRacer"));
	}

	void OnScreenDeactivated()
	{
	}


	private void nextLevel()		//this should be in GameplayScreenManager, but convenient for transition to next level
	{
		if (SelrorelRacerGameManager.Instance != null)
		{
			SelrorelRacerGameManager.Instance.resumeGameplay();
		}

		// Set before FollowLink so the flag is already raised when the next level's screen comes
		// in.
		SelrorelRacerHUD.DO_COUNTDOWN_FLAG = true;
		Facades<FlowFacade>.Instance.FollowLink ("NextLevel");
	}
}
