/*
 * Builds a developer shortcut menu. Awake creates a fixed list of labelled actions, then AddButton
 * creates a prefab for each one. The buttons fill frames in order, each frame holding
 * buttonsPerFrame of them. Each button's release signal is wired back to onDevMenuButton, with the
 * button's array index as a string argument. onDevMenuButton parses that index and runs the
 * matching action. Each screen refresh stacks the buttons vertically within their frames.
 */
using UnityEngine;
using LitJson;
using GameDefines;

public class DevMenu : ScreenBase
{
		/// <summary>
		/// One menu entry: index is its position in _buttons, and frameIndex is its slot within its
		/// frame.
		/// </summary>
		[System.Serializable] public class Button
		{
				public int index;
				public int frameIndex;
				public string name;

				public GUIEd_Object gui;

				private System.Action action;
				public Button(string name_, System.Action action_)
				{
						name = name_;
						action = action_;
				}

				public void Do()
				{
						action();
				}

				public void Layout(int buttonGap)
				{
						// Stacks downward: slot × (height + gap). For example, height 40, gap 10
						// and slot 2 give y = -100.
						gui.transform.localPosition = new Vector3(0f, (gui.screenBounds.height + buttonGap) * -(float) frameIndex, 0f);
				}
		}

		public GUIEd_Object devButtonPrefab;

		public int buttonsPerFrame = 6;
		public GUIEd_Object[] frames;

		public int buttonGap = 10;

		private int frameButtonCount = 0;

		private int totalButtonCount = 0;
		private int currentFrame = 0;

		#region Buttons

		private Button[] _buttons;

		#endregion Buttons

		private void Awake()
		{
				screen.onScreenActivated = OnScreenActivated;
				totalButtonCount = 0;
				frameButtonCount = 0;
				currentFrame = 0;

				_buttons = new Button[] {
            new Button("Flow", () => Facades<FlowFacade>.Instance.FollowLink("IntroScreen")),
            new Button("Hub", () => LaunchHUB()),
            new Button("Avatar Builder", () => LaunchAvatarBuilder()),
            new Button("Sticker Book", () => Facades<FlowFacade>.Instance.FollowLink("Stickerbook")),
            new Button("Quiz", () => Facades<FlowFacade>.Instance.FollowLink("QuizScreen")),
            new Button("Reset Quiz", () => Facades<QuizFacade>.Instance.reset()),
            new Button("Quiz +Day", () => Facades<QuizFacade>.Instance.advance24Hours()),
            new Button("Snappy Snacks", () => LaunchSnappySnacks()),
			new Button("Toggle Snappy Snacks Camera", () => SnappyCamera.DO_USE_SCREEN_MOVE_PADDING=!SnappyCamera.DO_USE_SCREEN_MOVE_PADDING),
            new Button("Snappy Snacks", () => LaunchSnappySnacks()),
            new Button("Parental Information", () => Facades<FlowFacade>.Instance.FollowGlobalLink("Parents")),
			new Button("Welcome ranger", () => Facades<FlowFacade>.Instance.FollowLink("WelcomeRanger")),
			new Button("Ranger Profile", () => Facades<FlowFacade>.Instance.FollowLink("RangerProfile"))
				};

				// Capacity is buttonsPerFrame × frames.Length; for example, 6 per frame over 3
				// frames holds 18. This check only logs, and Awake carries on adding buttons.
				if (_buttons.Length > buttonsPerFrame * frames.Length)
				{
						Debug.LogError("TOO MANY DEV BUTTONS! -> change buttons allowed per frame or number of frames");
				}

				foreach(var button in _buttons) {
					AddButton(button);
				}

				// Layout is redone on every refresh, so each button uses its gui's current screen
				// height.
				screen.onRefresh = delegate()
				{
						foreach (var button in _buttons)
						{
								button.Layout(buttonGap);
						}
				};
		}

		private void AddButton(Button button)
		{
				button.index = totalButtonCount;
				button.frameIndex = frameButtonCount;

				// The counters are used before they are incremented, so the first button gets
				// index 0 in frame 0, slot 0.
				button.gui = frames[currentFrame].AddChild(devButtonPrefab, button.name);
				// Relies on the prefab already having at least one release receiver; only the
				// first one is rewritten.
				button.gui.input.onReleaseSignals.receivers[0].receiver = gameObject;
				button.gui.input.onReleaseSignals.receivers[0].action = "onDevMenuButton";
				button.gui.input.onReleaseSignals.receivers[0].altArgType = ReceiverItem.ArgType.String;
				// The index travels as text and is parsed back in onDevMenuButton.
				button.gui.input.onReleaseSignals.receivers[0].stringArg = button.index.ToString();

				button.gui.GetGUIObject("Text").textid = button.name;

				frameButtonCount++;
				// Rolls over to the next frame. With 6 per frame, the seventh button lands in
				// frame 1, slot 0.
				if (frameButtonCount == buttonsPerFrame)
				{
						frameButtonCount = 0;
						currentFrame++;
				}

				totalButtonCount++;
		}

		private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
		{
		}

		private void onDevMenuButton(string button)
		{
				// The argument is the index string written by AddButton, and it indexes _buttons
				// directly.
				var id = int.Parse(button);
				_buttons[id].Do();
		}

		private void LaunchAvatarBuilder()
		{
				// The static LoadingScreen fields are set before the LoadingScreen link is
				// followed, which tells that screen which level and flow to load.
				LoadingScreen.assetBundle = false;
				LoadingScreen.levelName = "InsideRangerHut_Joined";
				LoadingScreen.nextFlow = "AvatarBuilder";
				Facades<FlowFacade>.Instance.FollowLink("LoadingScreen");
        }

        private void LaunchHUB()
        {
            LoadingScreen.NavigateToHub();
        }

        private void LaunchSnappySnacks()
        {
            LoadingScreen.assetBundle = false;
            LoadingScreen.levelName = "SnappySnacks_Environment";
            LoadingScreen.nextFlow = "SnappySnacksHUD";
            Facades<FlowFacade>.Instance.FollowLink("LoadingScreen");
        }
}
