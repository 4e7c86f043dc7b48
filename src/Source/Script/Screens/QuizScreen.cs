using UnityEngine;
using LitJson;

/// <summary>
/// Handles the presentation of quiz questions, parses its model, and their behaviour.
/// </summary>
public class QuizScreen : ScreenBase
{
	public const string LOCAL_KEY_PLEASE_WAIT = "PleaseWait";
	public const string LOCAL_KEY_COME_BACK = "ComeBackTomorrow";
	public const string LOCAL_KEY_CORRECT_ANSWER = "CorrectAnswer";
	public const string LOCAL_KEY_INCORRECT_ANSWER = "IncorrectAnswer";
	public const string LOCAL_KEY_INCORRECT = "Incorrect";
	public const string LOCAL_KEY_OK_BUTTON = "OkButton";
	public const string LOCAL_KEY_GUESS_BUTTON = "ButtonGuess";
	public const string LOCAL_KEY_NEXT_BUTTON = "ButtonNext";
	public const string LOCAL_KEY_OPTION_ALERT = "NoOptionSelected";
	public const string LOCAL_KEY_PREFIX = "QuizScreen/";
	public const string OK_BUTTTON_TEXT_KEY = "OkButtonText";
	public const string CHOICE_BUTTON_TEXT = "ChoiceButton{0}Text";
	public QuizOption[] quizOptions;
	public QuizOptionGradient colorNormal;
	public QuizOptionGradient colorActive;
	public QuizOptionGradient colorInactive;
	public QuizOptionGradient colorInvalid;
	public QuizOptionGradient colorValid;
	
	public GUIEd_Object[] choiceButtons;
	
	public GUIEd_Object popupMessage;
	public GUIEd_Object popupTitle;
	public GUIEd_Object textQuestion;
	public GUIEd_Object textAnswer;
	public GUIEd_Object textMessage;
	public GUIEd_Object okButton;
	
	public GUIEd_Object titleTextObject;
	
	public GUIEd_Object bodyTextObject;
	public GUIEd_Object bodyTextHalfObject;
	
	const float QUESTION_WIDTH_LONG = 0.8f;
	const float QUESTION_WIDTH_SHORT = 0.4f;
	
	/// <summary>
	/// Holds 1-based option numbers. Button slot i shows question option choiceButtonOrder[i]-1, so
	/// its three entries also cap how many buttons can be filled.
	/// </summary>
	int[] choiceButtonOrder = {1,2,3};
	
	
	public GUIEd_Object imageHalfObject;
	public GUIEd_Object imageDownloadingProgressBarBackground;
	public GUIEd_Object imageDownloadingProgressBar;
	public GUIEd_Object quizLoadSpinner;
	
	const float FADE_IN_TIME = 2;
	private Rect maxImageBounds = new Rect(0,0,0,0);
	private float maxLoadingBarWidth;

	/// <summary>
	/// The current image downloader, if an image is to be attached to the question.
	/// </summary>
	WWW imageDownloader;
	
	/// <summary>
	/// The downloaded image.
	/// </summary>
	Texture2D image;
	
	private float alpha;
	
	private int questionCount;
	private int optionSelected;

	private bool hasOptionBeenSelected;
	private bool hasQuestionBeenAnswered;

	private bool waitingForDownload;
	
	/// <summary>
	/// Register the screen callbacks.
	/// </summary>
	private void Awake()
	{	
		screen.onScreenActivated = OnScreenActivated;
		screen.onRefresh = OnRefresh;
		if (choiceButtons == null)
		{
			choiceButtons = new GUIEd_Object[0];			
		}
		// OnRefresh reads the pixel sizes of the image and progress bar objects, so those
		// references must be set before Awake runs.
		OnRefresh();
	}

	/// <summary>
	/// Called every time a screen is visited.
	/// </summary>
	private void OnRefresh()
	{
		maxLoadingBarWidth = imageDownloadingProgressBarBackground.pixelWidth * 0.95f;
		if (image == null)
		{
			// The bounds are only captured while no image is loaded, so they keep the object's
			// unscaled size rather than a previous image's scaled size.
			maxImageBounds.y = imageHalfObject.pixelHeight;
			maxImageBounds.height = imageHalfObject.pixelHeight;
			maxImageBounds.width = imageHalfObject.pixelWidth;
		}
		
		//scale the image to fit the bounds, keeping its aspect ratio.
		if (image == null)
		{
			return;
		}

		float w = image.width;
		float h = image.height;
		float aspectRatio = w/h;
		
		float boundsRatio = maxImageBounds.width/maxImageBounds.height;
		
		float scaleRatio = 0;
		
		// Wider bounds than image fit by height, otherwise by width. Bounds 400x200 (ratio 2) and
		// image 300x300 (ratio 1) give scale 200/300, which draws 200x200.
		if (boundsRatio > aspectRatio)
		{
			scaleRatio = maxImageBounds.height / h;
		}
		else
		{
			scaleRatio = maxImageBounds.width / w;
		}
		
		imageHalfObject.pixelWidth = Mathf.FloorToInt(w*scaleRatio);
		imageHalfObject.pixelHeight = Mathf.FloorToInt(h*scaleRatio);
		
		imageHalfObject.PollBounds();
		
		changeGUIObjectTexture(imageHalfObject, image);					
	
		
		// Restart the fade from transparent; updateFadeIn moves zdepth from -1 to 1 on its first
		// step.
		imageHalfObject.alphaInShader = 0;
		alpha = 0;
		imageHalfObject.zdepth = -1;
		imageHalfObject.UpdateNodeValues();
	}
	
	/// <summary>
	/// Called if the screen is activated, 
	/// </summary>
	/// <param name='locationData'>The original link's data, context specific.</param>
	/// <param name='link'>The name of the said link</param>
	/// <param name='linkData'>The data received from the last screen.</param>
	private void OnScreenActivated(
		JsonData locationData,
		string link,
		JsonData linkData)
	{
		playNewAmbientTrack(QUIZ_AMBIENT_TRACK_NAME);
		ShowHidePopup(false);

		questionCount = 0;
		
		if (HubCameraManager.Instance != null)
			HubCameraManager.Instance.ChangeCamera(CameraLocation.HUT_INTERIOR, CameraChangeType.SNAP);
		
		// Quiz data is not loaded yet; Update polls _pLoaded and calls PrepareQuiz once it turns
		// true.
		if(!QuizFacade.Instance._pLoaded)
		{
			waitingForDownload = true;
			quizLoadSpinner.visible = true;
			populateScreenWithMessage(QuizScreenMessageType.PLEASE_WAIT);
			
		}
		else
		{
			PrepareQuiz();
		}		
	}
	
	void PrepareQuiz()
	{		
		ShowHidePopup(false);
		questionCount = 0;
		quizLoadSpinner.visible = false;
		waitingForDownload = false;
		
		if (Facades<QuizFacade>.Instance.doShowQuestion())
		{
			populateScreenWithQuestion();
		}
		else
		{
			// With hasComeback set, the next OK press only follows "Back".
			QuizFacade.Instance.hasComeback = true;
			Facades<FlowFacade>.Instance.FollowLink("Closed");
		}
	}
	
	/// <summary>
	/// Populates the screen with quiz question.
	/// </summary>
	private void populateScreenWithQuestion()
	{
		hasOptionBeenSelected = false;
		hasQuestionBeenAnswered = false;
		optionSelected = 0;
		activateLayout(QuizLayouts.QUESTION);
		
		// Shuffled in place before every question, so the same option can land on a different
		// button each time.
		choiceButtonOrder = reshuffle(choiceButtonOrder);
		
		questionCount++;

		GUIEd_Object ok = okButton.GetGUIObject(OK_BUTTTON_TEXT_KEY);
		setTextOnObject(ok , Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_GUESS_BUTTON));
		
		int quizIndex = Facades<QuizFacade>.Instance.getQuestionNumber();
		// The question number is used as an index as it is, so it must be within the questions
		// array.
		QuestionVO currentQuestion = Facades<QuizFacade>.Instance.questions[quizIndex];
		
		string imageURL = currentQuestion.imageURL;
		bool useImage = !string.IsNullOrEmpty(imageURL);
			
		setTextOnObject(textQuestion, currentQuestion.body);
		
		if (useImage)
		{
			imageDownloadingProgressBarBackground.visible = true;
			imageDownloadingProgressBar.visible = true;
			imageDownloadingProgressBar.pixelWidth = 0;
			imageDownloadingProgressBar.PollImageProperties();
			imageHalfObject.visible = true;
			imageHalfObject.alphaInShader = 0;
			alpha = 0;
			imageHalfObject.zdepth = -1;
			imageHalfObject.UpdateNodeValues();
			imageDownloader = new WWW(imageURL);
		}
		else
		{
			imageDownloadingProgressBar.visible = false;
			imageDownloadingProgressBarBackground.visible = false;
			imageHalfObject.visible = false;
		}

		
		// Assumes quizOptions has at least as many entries as choiceButtons, and each question at
		// least three options.
		for (int i = 0; i < choiceButtons.Length; i++) 
		{
			choiceButtons[i].width = useImage? QUESTION_WIDTH_SHORT : QUESTION_WIDTH_LONG;
			
			changeColor(quizOptions[i].choiceParts, colorNormal);
			string lastChar = (i + 1).ToString();
			GUIEd_Object buttonText = choiceButtons[i].GetGUIObject(string.Format(QuizScreen.CHOICE_BUTTON_TEXT,lastChar));
			choiceButtons[i].visible = true;
			quizOptions[i].choiceInvalid.visible = false;
			quizOptions[i].choiceValid.visible = false;
			
			setTextOnObject(buttonText,currentQuestion.options[choiceButtonOrder[i]-1]);
		}
	}
	
	protected override void onButtonPressedSound(GUIEd_Object buttonPressed)
	{
		// Don't play the sound for Skip (okay) button.
		if (buttonPressed == okButton)
			return;
						
		base.onButtonPressedSound(buttonPressed);
	}	
		
	private void onChoiceMade(int choice)
	{
		hasOptionBeenSelected = true;
		optionSelected = choice;

		QuizOptionGradient color = colorNormal;
		
		for (int i = 0; i < choiceButtons.Length; i++)
		{
			// choice is 1-based, while i is a 0-based slot.
			if (i == choice-1)
			{
				color = colorActive;
			}
			else
			{
				color = colorNormal;
			}
			changeColor(quizOptions[i].choiceParts, color);
		}
	}
	
	/// <summary>
	/// Marks the choice as selected, gets the result, displays it, and updates the pool of questions.
	/// </summary>
	private void onQuestionAnswerd()
	{
		hasQuestionBeenAnswered = true;
		highlightOptions(optionSelected);
		// The selected 1-based slot is mapped back through choiceButtonOrder, so the facade
		// receives the option's number in the question's own order.
		if (Facades<QuizFacade>.Instance.submitChoice(choiceButtonOrder[optionSelected-1]))
		{
			populateScreenWithMessage(QuizScreenMessageType.CORRECT_ANSWER);
			AudioFacade.Instance.PlaySound("gui_correct");		
		}
		else
		{
			populateScreenWithMessage(QuizScreenMessageType.INCORRECT_ANSWER);
			AudioFacade.Instance.PlaySound("gui_incorrect");		
		    
			//since we're, no longer passing the rest of the questions, hide the image.
			imageDownloadingProgressBarBackground.visible = false;
			imageHalfObject.visible = false;
		}
		
	
		Facades<QuizFacade>.Instance.updateQuestionsArray();
		
		// Back to 0 so the next OK press takes the advance branch in onOkPressed instead of
		// submitting again.
		optionSelected = 0;
	}
		
	private int[] reshuffle(int[] contents)
	{
		for(int i = 0;i<contents.Length;i++)
		{
			int val =contents[i];
			// The integer Random.Range excludes its maximum, so next lies in [i, Length-1];
			// swapping with itself is allowed, which keeps every order equally likely.
			int next = UnityEngine.Random.Range(i,contents.Length);//pick a random item from those to the right
			contents[i] = contents[next];
			contents[next] = val;
		}
		
		return contents;
	}
	
	/// <summary>
	/// Highlights the options as seen correct or not.
	/// </summary>
	/// <param name='choice'>The selected choice.</param>
	private void highlightOptions(int choice)
	{
		int correctAnswer = Facades<QuizFacade>.Instance.getCorrectAnswer();
		QuizOptionGradient color = colorNormal;
		for (int i = 0; i < choiceButtons.Length; i++)
		{
			// The correct option is always marked valid, even when selected; only a wrong
			// selection is marked invalid.
			if (choiceButtonOrder[i] == correctAnswer)
			{
				color = colorValid;
				quizOptions[i].choiceValid.visible = true;
			}
			else if (i == choice-1)
			{
				color = colorInvalid;
				quizOptions[i].choiceInvalid.visible = true;
			}
			else
			{
				color = colorInactive;
			}
		
			changeColor(quizOptions[i].choiceParts, color);
		}
	}

	private void changeColor(GUIEd_Object[] parts, QuizOptionGradient colorStatus)
	{
		foreach(GUIEd_Object part in parts)
		{
			part.topLeft = colorStatus.colorTop;
			part.topRight = colorStatus.colorTop;
			
			part.bottomLeft = colorStatus.colorBottom;
			part.bottomRight = colorStatus.colorBottom;
		}
	}
	
	///<summary>
	///Call this method when the screen is activated and some screen must be presented.
	///</summary>
	private void activateLayout(QuizLayouts layout)
	{
		
		bodyTextObject.visible = false;
		bodyTextHalfObject.visible = false;

		okButton.visible = true;
		switch(layout)
		{
			case QuizLayouts.QUESTION:
			{
				textMessage.visible = false;
				textAnswer.visible = false;
				
				textQuestion.visible = true;
				break;
			}
			case QuizLayouts.ANSWER:
			{
				textMessage.visible = false;
				textQuestion.visible = false;

				textAnswer.visible = true;
				break;
			}
			case QuizLayouts.CLOSED:
			{
				textAnswer.visible = false;
				textQuestion.visible = false;
				
				
				imageDownloadingProgressBar.visible = false;
				imageDownloadingProgressBarBackground.visible = false;
				imageHalfObject.visible = false;
								
				
				for(int i = 0; i < choiceButtons.Length; i++) 
				{
					choiceButtons[i].visible = false;
				}
				textMessage.visible = true;
				break;
			}
		}		
	}
	
	/// <summary>
	/// Displays the given message on the screen, with the matching layout.
	/// </summary>
	/// <param name='type'>Type of message to display.</param>
	private void populateScreenWithMessage(
		QuizScreenMessageType type)
	{
		GUIEd_Object ok = okButton.GetGUIObject(OK_BUTTTON_TEXT_KEY);
		setTextOnObject(ok , Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_NEXT_BUTTON));

		string finalText = string.Empty;
		switch(type)
		{
			case QuizScreenMessageType.COME_BACK_SOON:
			{
				activateLayout(QuizLayouts.CLOSED);
				finalText = LOCAL_KEY_COME_BACK;
				break;
			}
			case QuizScreenMessageType.CORRECT_ANSWER:
			{
				activateLayout(QuizLayouts.ANSWER);
				finalText = LOCAL_KEY_CORRECT_ANSWER;
				break;
			}
			case QuizScreenMessageType.INCORRECT_ANSWER:
			{
				activateLayout(QuizLayouts.ANSWER);
				// The integer Random.Range excludes its maximum, so this picks one of the keys
				// "Incorrect1" to "Incorrect3".
				finalText = LOCAL_KEY_INCORRECT + UnityEngine.Random.Range(1,4).ToString();				
				break;
			}
			case QuizScreenMessageType.PLEASE_WAIT:
			{
				activateLayout(QuizLayouts.CLOSED);
				finalText = LOCAL_KEY_PLEASE_WAIT;
				// Nothing can be advanced while waiting for data, so the OK button stays hidden.
				okButton.visible = false;
				break;
			}
		}
	
		setTextOnObject(textAnswer, Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + finalText));
	}
	
	/// <summary>
	/// Polls for updates, called every frame.
	/// </summary>
	void Update()
	{
		// While waiting for quiz data, the image download and fade are not updated.
		if (waitingForDownload)
		{
			if (Facades<QuizFacade>.Instance._pLoaded)
			{
				PrepareQuiz();				
			}
			else
				return;
		}
		
		updateDownloader();
		updateFadeIn();
	}
	
	/// <summary>
	/// Updates the image fade in (call every frame).
	/// </summary>
	private void updateFadeIn()
	{
		// Clamp01 lets alpha reach exactly 1, which ends the fade. With FADE_IN_TIME 2 at 60
		// frames per second, each frame adds about 0.0083, so about 120 frames.
		if (image == null || alpha == 1)
			return;
		
		alpha = Mathf.Clamp01(alpha + Time.deltaTime / FADE_IN_TIME);
		imageHalfObject.alphaInShader = alpha;
		
		if (imageHalfObject.zdepth <= 0)
		{
			imageHalfObject.zdepth = 1;
			imageHalfObject.UpdateNodeValues();
		}		
	}
	
	/// <summary>
	/// Updates the progress of the downloader, and changes the loading bar visibility according to state.
	/// </summary>
	private void updateDownloader()
	{
		if (imageDownloader == null)
		{
			return;
		}
		// With a 200 px background the bar tops out at 190 px, and at progress 0.5 it is 95 px
		// wide.
		imageDownloadingProgressBar.pixelWidth = maxLoadingBarWidth * imageDownloader.progress;
		imageDownloadingProgressBar.PollImageProperties();

		if (imageDownloader.isDone)
		{
			imageDownloadingProgressBar.visible = false;
			imageDownloadingProgressBarBackground.visible = false;
			
			if (imageDownloader.error == null)
			{
				image = imageDownloader.texture;
				// The part after the last "/"; with no slash, LastIndexOf returns -1 and the whole
				// URL is used.
				image.name = imageDownloader.url.Substring(imageDownloader.url.LastIndexOf("/")+1);
				// OnRefresh scales and applies the new texture and restarts the fade.
				OnRefresh();
			}
			else
			{
				Debug.LogWarning("QuizScreen: Image downloading failed!");				
			}

			// Cleared so updateDownloader stops polling after one finished download.
			imageDownloader.Dispose();
			imageDownloader = null;
		}
	}
	
	private void ShowHidePopup(bool state)
	{
		popupMessage.isVisible = state;
	}
	
	///<summary>
	///Callback for choice one pressed.
	///</summary>
	private void onChoiceOnePressed()
	{
		// Choices are locked once the question has been answered.
		if (!hasQuestionBeenAnswered)
		onChoiceMade(1);
	}
	
	///<summary>
	///Callback for choice two pressed.
	///</summary>
	private void onChoiceTwoPressed()
	{
		if (!hasQuestionBeenAnswered)
		onChoiceMade(2);
	}
	
	///<summary>
	///Callback for choice three pressed.
	///</summary>
	private void onChoiceThreePressed()
	{
		if (!hasQuestionBeenAnswered)
		onChoiceMade(3);
	}

	/// <summary>
	/// Called when the ok button is pressed. Validates choice, changes the values accordingly, and handles the results display.
	/// </summary>
	private void onOkPressed()
	{
		if (QuizFacade.Instance.hasComeback)
		{
            Facades<FlowFacade>.Instance.FollowLink("Back");
			return;
		}
		if (!hasOptionBeenSelected)
		{
			Debug.LogError("PLEASE SELECT AN ANSWER !!!!!!! ");
			setLocalTextOnObject(popupTitle, LOCAL_KEY_PREFIX + LOCAL_KEY_OPTION_ALERT);
			ShowHidePopup(true);	
		}
		else if (optionSelected > 0)
		{
            onQuestionAnswerd();
		}
		else
		{

			Destroy(image);
			image = null;
			changeGUIObjectTexture(imageHalfObject, "white");
			// Restore the unscaled size so the next OnRefresh reads the original bounds back from
			// the object.
			imageHalfObject.pixelWidth = maxImageBounds.width;
			imageHalfObject.pixelHeight = maxImageBounds.height;
			
			if (imageDownloader!=null)
			{
				imageDownloader.Dispose();
			}
			imageDownloader = null;
			
			if (Facades<QuizFacade>.Instance.doShowQuestion())
			{
				// questionCount counts questions shown during this visit; once it reaches the
				// total, the results screen follows.
				if (questionCount < Facades<QuizFacade>.Instance.getTotalQuestions())
				{
					populateScreenWithQuestion();				
				}
				else
				{
					Facades<FlowFacade>.Instance.FollowLink("Results");
				}
			}
			else
			{
				Facades<FlowFacade>.Instance.FollowLink("Back");
			}
		}
	}

	/// <summary>
	/// Class that encapsulates each option for an answer, it contains its buttons, and ready/fail labels, so that it can highlight them accordingly.
	/// </summary>
	[System.Serializable]
	public class QuizOption
	{
		public GUIEd_Object[] choiceParts;
		public GUIEd_Object choiceInvalid;
		public GUIEd_Object choiceValid;
	}

	/// <summary>
	/// Option gradient should just contain colors.
	/// </summary>
	[System.Serializable]
	public class QuizOptionGradient
	{
	
		public Color colorTop;
		public Color colorBottom;
	}	
}
