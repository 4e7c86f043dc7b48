/*
 * Shows a password reset form once the web service queue reports complete, drawing two masked text
 * fields at the screen bounds of placeholder GUI objects. On activation it reads the username from
 * the external message handler and hides the form behind a spinner. Update then polls until the
 * queue finishes, and onShow fills the intro text and captures the field bounds. Each OnGUI pass
 * keeps the confirmation flag in step with the typed text. The Send button calls the web service
 * only while that flag is set, passing handlers that show a popup with the outcome.
 */
using UnityEngine;

/// <summary>
/// Handles reset password screen.
/// </summary>
public class ResetPasswordScreen : ScreenBase
{
	private const string KEY_USERNAME = "username";
    private const string LOCAL_KEY_INTRO = "Intro";
    private const string LOCAL_KEY_INVALID = "RequestInvalid";
    private const string LOCAL_KEY_VALID = "RequestValid";
    private const string LOCAL_KEY_PREFIX = "ResetPasswordScreen/";
    
    public GUIEd_Object inputForm;
    public GUIEd_Object menuButtons;
    public GUIEd_Object introText;
    public GUIEd_Object passwordInput;
    public GUIEd_Object confirmInput;
    public GUIEd_Object confirmValid;
    public GUIEd_Object confirmInvalid;
    
	public GUIEd_Object popupMessage;
	public GUIEd_Object popupTitle;
		
    public GUIEd_Object loadSpinner;

	/// <summary>
	/// Starts true so Update begins polling at once. It is set to true again on every activation
	/// and cleared in onShow, so the form is set up once per visit.
	/// </summary>
	private bool _waitingForDownload = true;
	private bool _isConfirmValid;
	
	/// <summary>
	/// Nullable so OnGUI draws no fields until onShow has read the bounds from the input objects.
	/// </summary>
	private Rect? passwordScreenbounds;
	private Rect? confirmScreenbounds;

	private string username = string.Empty;
	private string passwordText = string.Empty;
	private string confirmText = string.Empty;
    
    public GUIStyle inputTextFieldStyle;
    
    /// <summary>
    /// Register the screen callbacks.
    /// </summary>
    private void Awake()
    {
		screen.onScreenActivated = OnScreenActivated;
		screen.onRefresh = OnRefresh;
	}
	
	/// <summary>
	/// Used to set the screen up, depending on the status the facade is in.
	/// </summary>
	private void OnScreenActivated( 
		LitJson.JsonData locationData,
		string link,
		LitJson.JsonData linkData)
	{
		username = ExternalMessageHandler.Instance.inputUsername;
		_waitingForDownload = true;
		DisplayLoadedContent(false);
	}
	
	private void OnRefresh()
	{
	}
	
	private void Update() 
	{

		if(_waitingForDownload) 
		{
			if(Facades<WebServiceFacade>.Instance != null && Facades<WebServiceFacade>.Instance.OperationQueueComplete())
			{
				onShow();
			}
		}
	}
	
	/// <summary>
	/// Shows the form, should be called when the web service queue is complete.
	/// </summary>
	private void onShow()
	{
		_waitingForDownload = false;
		DisplayLoadedContent(true);		

		string message = Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_INTRO);
		// The localised intro carries a [username] token, replaced with the name read on
		// activation.
		message = message.Replace("[username]",string.Empty+username);
		setTextOnObject(introText, message);
			
		// Each input is refreshed before its screenBounds is read; OnGUI draws the password fields
		// at these bounds.
		passwordInput.Refresh(false);
        passwordScreenbounds = passwordInput.screenBounds;
		confirmInput.Refresh(false);
        confirmScreenbounds = confirmInput.screenBounds;

        popupMessage.visible = false;
	}
    private void DisplayLoadedContent(bool contentLoaded)
    {
        loadSpinner.visible = !contentLoaded;    
        inputForm.visible = contentLoaded;
        menuButtons.visible = contentLoaded;
    }

    /// <summary>
    /// Success handler given to resetPassword; the username it receives fills the [username] token
    /// of the localised message.
    /// </summary>
    private void OnRequestValid(string username)
    {
        string message = Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_VALID);
        message = message.Replace("[username]",string.Empty+username);        
        setTextOnObject(popupTitle, message);
        popupMessage.visible = true;
        Debug.Log("RESET PASSWORD: valid");
    }

    private void OnRequestFail()
    {
        setLocalTextOnObject(popupTitle, LOCAL_KEY_PREFIX + LOCAL_KEY_INVALID);
        popupMessage.visible = true;
        Debug.Log("RESET PASSWORD: fail");
    }

	///<summary>
	///Sends the reset request, or follows the given link.
	///</summary>
	private void onButtonPressed(string flow)
	{
		Debug.Log("FLOW: " + flow);
        switch (flow)
        {
            case "Send":
                if (_isConfirmValid == true)
                {
                    // Only the new password text is sent here; the stored username is not passed.
                    Facades<WebServiceFacade>.Instance.resetPassword(OnRequestValid, OnRequestFail, passwordText);
                }
                else
                {
                    Debug.Log("INVALID DATA");
                }
                break;
            default:
                Facades<FlowFacade>.Instance.FollowLink(flow);
                break;
        }
	}

	
	///<summary>
	///Shows whether the confirmation matches the password.
	///</summary>
	private void displayFormValidation(bool valid)
	{
        confirmValid.isVisible = valid;
        confirmInvalid.isVisible = !valid;
    }
	
	public void OnGUI()
	{
		
		// Fields are drawn only while the popup is hidden, the spinner is off and both bounds are
		// known, so input is blocked during loading and while a result is shown.
		if (!popupMessage.isVisible && passwordScreenbounds.HasValue && !loadSpinner.visible && confirmScreenbounds.HasValue && confirmText != null)
		{

			passwordText = GUI.PasswordField(passwordScreenbounds.Value, passwordText, '*', inputTextFieldStyle);
			confirmText = GUI.PasswordField(confirmScreenbounds.Value, confirmText, '*', inputTextFieldStyle);
			
			// An empty confirmation is never valid, so two empty fields leave Send inactive.
			if (confirmText != string.Empty && confirmText == passwordText)
			{
				_isConfirmValid= true;
			}
			else
			{
				_isConfirmValid= false;
			}
			
			// Only confirmValid is null-checked before both the valid and invalid markers are
			// toggled.
			if (confirmValid != null) 
			{
				displayFormValidation(_isConfirmValid);
			}	
		}
	}

}
