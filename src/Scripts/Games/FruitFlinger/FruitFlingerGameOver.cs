/*
 * Shows the game-over rewards and animates the XP bar. Activation works out crystals and XP for
 * the level reached, shows them, and sends a save request. It then applies the same rewards to the
 * local ranger and prepares the bar. Update then moves the bar using three fields shared with
 * SetXPBar: fillCount, barwidth and doAnimateXP. The bar makes one full sweep per level gained,
 * then fills to the ranger's fraction of the current level. quit restores time scale, frame rate
 * and audio before returning to the hub; play restarts the game at level 1.
 */
using UnityEngine;
using LitJson;
using GameDefines;

public class FruitFlingerGameOver : ScreenBase
{
		public static FruitFlingerGameOver Instance;

		public GUIEd_Object endCrystalsLbl;
		public GUIEd_Object endXpLbl;

		public GUIEd_Object xpBar;

		/// <summary>
		/// Full bar sweeps still to play, one per ranger level gained in this activation.
		/// </summary>
		private float fillCount;

		private float barwidth;

		private bool doAnimateXP;

		private const float XP_BAR_FILL_RATE = 0.02f;
		private const float XP_MOD = 100f;
		private const float PICKUP_MOD = 0.01f;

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
				var gameLevel = FruitFlingerGameManager.Instance.level;
				var gameCrystals = GameDefines.GlobalDefines.getCrystalsForLevel(gameLevel);
				var gameXP = GameDefines.GlobalDefines.getXPForLevel(gameLevel);

				// Read before UpdateXP so the difference counts level-ups; for example, level 3
				// becoming 5 gives two sweeps.
				var oldLevel = Ranger.Instance.level;

				setTextOnObject(endCrystalsLbl, string.Empty + gameCrystals);
				setTextOnObject(endXpLbl, "+" + gameXP);

				Facades<WebServiceFacade>.Instance.saveGame(onSaveValid, onSaveFail,
					Ranger.Instance,
					FruitFlingerGameManager.GAME_ID,
					gameLevel,
					gameCrystals,
					gameXP
				);

				Ranger.Instance.UpdateCrystalsEarned(gameCrystals, FruitFlingerGameManager.GAME_ID);
				Ranger.Instance.UpdateXP(gameXP, FruitFlingerGameManager.GAME_ID);
				
				Ranger.Instance.UpdateGameData(FruitFlingerGameManager.GAME_ID, gameLevel);

				var newLevel = Ranger.Instance.level;

				fillCount = newLevel - oldLevel;

				SetXPBar(xpBar);
		}

		private void Update()
		{
				updateXpBar();
		}

		private void updateXpBar()
		{
				if (!doAnimateXP || xpBar == null) return;

				// The bar grows 0.02 per frame, so an empty bar reaches the 0.96 wrap point after
				// about 48 frames.
				xpBar.width += XP_BAR_FILL_RATE;

				// While sweeps remain, a nearly full bar wraps to empty and uses up one sweep.
				if (xpBar.width >= 0.96f && fillCount > 0)
				{
						xpBar.width = 0f;
						fillCount--;
				}

				// Animation stops only once every sweep is done and the bar has reached the target
				// fraction.
				if (fillCount <= 0 && xpBar.width >= barwidth)
				{
						doAnimateXP = false;
				}
		}

		private void onSaveValid(string suggestion)
		{
				Debug.Log("FruitFlingerGameOver: Save Vaild.");
		}

		private void onSaveFail()
		{
				Debug.Log("FruitFlingerGameOver: Unable to save your score at this time.");
		}

		public void SetXPBar(GUIEd_Object bar)
		{
				if (bar == null) return;
				// Worked example: level thresholds of 300 and 500 with 350 XP give span 200 and
				// diff 50, so the target width is 0.25.
				var xpSpan = GlobalDefines.getLevelXP(Ranger.Instance.level) - GlobalDefines.getLevelXP(Ranger.Instance.level - 1);
				var xpDiff = Ranger.Instance.xp - GlobalDefines.getLevelXP(Ranger.Instance.level - 1);

				if (xpDiff < 1) xpDiff = 1;

				bar.width = 0;

				// At the maximum level the bar stays at width 0 and does not animate.
				doAnimateXP = Ranger.Instance.level < GlobalDefines.MAX_LEVEL;

				// A zero span would divide by zero, so the target becomes 0 instead.
				barwidth = xpSpan == 0 ? 0 : (float) xpDiff / (float) xpSpan;
		}

		private void OnScreenDeactivated()
		{
		}

		private void quit()
		{
				Time.timeScale = 1;
				Application.targetFrameRate = 30;

				AudioFacade.Instance.StopAllSfx();
				AudioFacade.Instance.StopMusic();

				Facades<AudioFacade>.Instance.musicSpeed = 1f;

				//Back Out Of End Of Level
				Facades<FlowFacade>.Instance.FollowLink("BackToHUB");
		}

		private void play()
		{
				if (FruitFlingerGameManager.Instance != null)
				{
						FruitFlingerGameManager.Instance.reset();
						FruitFlingerGameManager.Instance.startGame(1);
				}

				//Back Out Of End Of Level
				Facades<FlowFacade>.Instance.FollowLink("TryAgain");
		}
}
