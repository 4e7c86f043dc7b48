using UnityEngine;
using LitJson;

/// <summary>
/// Handles the presentation of results of the quiz..
/// </summary>
public class QuizResultsScreen : ScreenBase
{
	public const string LOCAL_KEY_PREFIX = "QuizResultsScreen/";
	
	public const string KEY_BUTTON_OK = "Label";
	
	public const string LOCAL_KEY_WELLDONE = "WellDone";
	public const string LOCAL_KEY_UNLUCKY = "Unlucky";
	public const string LOCAL_KEY_RESULT = "Result";
	public const string LOCAL_KEY_PRIZE = "Total";
    
    public const string LOCAL_KEY_BUTTON_OK = "ButtonOk";
	
	public GUIEd_Object textMessage;
	public GUIEd_Object textResult;
	public GUIEd_Object textReward;
	public GUIEd_Object buttonOk;
	
	/// <summary>
	/// Register the screen activation callback.
	/// </summary>
	private void Awake()
	{	
		screen.onScreenActivated = OnScreenActivated;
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
		Facades<QuizFacade>.Instance.setTimestamp();
		populateScreenWithMessage(QuizResultsMessageType.WELLDONE);
	}

	
	/// <summary>
	/// Displays the result message, the score and the reward.
	/// </summary>
	/// <param name='type'>Message type to display; switched to unlucky when nothing was answered correctly.</param>
	private void populateScreenWithMessage(QuizResultsMessageType type)
	{
		string finalText = string.Empty;
		int result = Facades<QuizFacade>.Instance.getResult();
		// A score of zero always switches to the unlucky message, whatever type the caller passed
		// in.
		if (result == 0)
			type = QuizResultsMessageType.UNLUCKY;
			
		switch (type)
		{
			case QuizResultsMessageType.WELLDONE:
				finalText = LOCAL_KEY_WELLDONE;
				break;
			case QuizResultsMessageType.UNLUCKY:
				finalText = LOCAL_KEY_UNLUCKY;
				break;
		}

		setTextOnObject(textMessage, Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + finalText));
		string finalScore =  Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_RESULT);
		// The localised template holds [result] and [count] placeholders; with 3 correct out of 5,
		// "[result]/[count]" becomes "3/5".
		finalScore = finalScore.Replace("[result]",string.Empty + result);
		finalScore = finalScore.Replace("[count]",string.Empty + Facades<QuizFacade>.Instance.getTotalQuestions());
		setTextOnObject(textResult, finalScore);
		SetCrystalsRewarded(result);
	}
	
	
	void SetCrystalsRewarded(int total)
	{
		string book = "Quiz";
		int crystalsEarned = Facades<QuizFacade>.Instance.getCrystalsEarned(total);
        
        // Consecutive play is credited to the "QuizPlus" book instead of "Quiz".
        if (Facades<QuizFacade>.Instance.IsConsecutive)
	    {
		    book = "QuizPlus";
	    }
        
        // Crystals and answered questions are reported each time the screen is activated, so every
        // activation adds them again.
        Ranger.Instance.UpdateCrystalsEarned(crystalsEarned, book);
        Ranger.Instance.UpdateQuestionsAnswered(total);
        setTextOnObject(textReward, string.Empty + crystalsEarned);
	}

	/// <summary>
	/// Called when the ok button is pressed, follows teh back link.
	/// </summary>
	private void onOkPressed()
	{
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}
}
