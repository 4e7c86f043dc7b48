/*
 * Shows the end-of-level results. Activation stores the level reached with the ranger's game data,
 * then fills one label with that level and the other with the stored best, read after the update.
 * nextLevel starts the next level on the game manager, if there is one, and then follows the
 * NextLevel link.
 */
using UnityEngine;
using LitJson;
using GameDefines;

public class FruitFlingerEndOfLevel : ScreenBase
{
		public static FruitFlingerEndOfLevel Instance;

		public GUIEd_Object levelReached;
		public GUIEd_Object levelBest;

		private void Awake()
		{
				Instance = this;
				screen.onScreenActivated = OnScreenActivated;
				screen.onRefresh = OnScreenRefreshed;
				screen.onScreenDeactivated = OnScreenDeactivated;
		}

		private void OnScreenRefreshed()
		{
		}

		private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
		{
				// The label shows the manager's level plus one; for example, level 2 shows 3, and
				// that same value is stored before the best is read.
				var gameLevel = FruitFlingerGameManager.Instance.level + 1;
				Ranger.Instance.UpdateGameData(FruitFlingerGameManager.GAME_ID, gameLevel);

				setTextOnObject(levelReached, string.Empty + gameLevel);
				setTextOnObject(levelBest, string.Empty + Ranger.Instance.GetGameData(FruitFlingerGameManager.GAME_ID));
		}

		private void OnScreenDeactivated()
		{
		}

		private void nextLevel()
		{
				if (FruitFlingerGameManager.Instance != null)
				{
						FruitFlingerGameManager.Instance.startNextLevel();
				}

				//Back Out Of End Of Level
				Facades<FlowFacade>.Instance.FollowLink("NextLevel");
		}
}
