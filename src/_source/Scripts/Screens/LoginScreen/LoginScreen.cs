/*
 * A login screen that keeps its form hidden behind a load spinner until the web service facade
 * exists, then sends the typed username and password to that facade's signin call. Awake hooks the
 * screen's activation and refresh callbacks. Activation clears the stored password, puts the
 * screen back into the waiting state and runs onShow, which caches the input bounds, hides the
 * popup and prefills the username. Update polls each frame and reveals the form once the facade
 * appears. The sign-in callbacks either save the username and follow the "Login" link, or restore
 * the form and show the invalid-login popup.
 */
using UnityEngine;

// ------------------------------------------------------------------------------------------
/**
 * LoginScreen.cs
	Allows the registered user to login
 */
// ------------------------------------------------------------------------------------------
public class LoginScreen : ScreenBase
{
	public GUIEd_Object usernameInput;
	private Rect? usernameScreenbounds = null;

	public GUIEd_Object passwordInput;
	private Rect? passwordScreenbounds = null;

	public GUIEd_Object popupMessage;
	public GUIEd_Object popupTitle;
	public GUIEd_Object loadSpinner;
	public GUIEd_Object loginButton;
	public GUIEd_Object loginForm;

	public GUIStyle selectFieldStyle;
	public GUIStyle inputTextFieldStyle;
	
	private string usernameText = string.Empty;
    private string passwordText = string.Empty;

	private const string LOCAL_KEY_MORE		= "More";
	private const string LOCAL_KEY_INVALID	= "SigninInvalid";
	private const string LOCAL_KEY_VALID	= "SigninValid";
	private const string LOCAL_KEY_PREFIX	= "LoginScreen/";
	
	private int usernameScrollOffset = 1;
	private bool _isDropdownVisible = false;
	/// <summary>
	/// True from the moment a sign-in request is sent until either callback runs;
	/// onNewMemberPressed checks it to block navigation during that time.
	/// </summary>
	private bool _waitingForLogin = false;
	/// <summary>
	/// Starts true so that Update reveals the form on the first frame the web service facade is
	/// available.
	/// </summary>
	private bool _waitingForDownload = true;

	// ----------------------------------------
	//
	private void Awake()
	{
		screen.onScreenActivated = OnScreenActivated;
		screen.onRefresh = OnRefresh;
	}	

    private void OnScreenActivated(LitJson.JsonData locationData, string link, LitJson.JsonData linkData)
    {
		passwordText = string.Empty;
			
		// Returning to the waiting state lets Update re-show the form on the next frame if the
		// facade already exists, so the spinner normally stays only while the facade is missing.
		DisplayLoadedContent(false);
		onShow();
    }

	private void OnRefresh()
	{
		onShow();
	}
	
	private void Update()
	{
		if(this._waitingForDownload && Facades<WebServiceFacade>.Instance != null)
		{
			DisplayLoadedContent(true);
		}
	}

	private void onShow()
	{
		usernameInput.Refresh( false );
		usernameScreenbounds = usernameInput.screenBounds;
		
		passwordInput.Refresh( false );
		passwordScreenbounds = passwordInput.screenBounds;
		
		popupMessage.visible = false;
		
		DisplayDropDown(false);
		
		if(Ranger.Instance != null && Ranger.Instance.pastUsernames != null && Ranger.Instance.pastUsernames.Count > 0)
		{
			// Uses the last entry of pastUsernames, at index Count - 1; with three stored names,
			// index 2 is shown. The guards skip the prefill when the Ranger, its list or its
			// entries are missing.
			usernameInput.input._pKeyboardText = Ranger.Instance.pastUsernames[Ranger.Instance.pastUsernames.Count - 1];
		}
	}

	private void DisplayLoadedContent(bool contentLoaded)
	{
		// One flag drives all three elements, so the spinner and the form are never visible
		// together; passing true also stops Update from polling.
		this._waitingForDownload = !contentLoaded;
		loadSpinner.visible = !contentLoaded;
		loginForm.visible = contentLoaded;
		loginButton.visible = contentLoaded;
	}
	
	private void GetLoginDetails(out string user, out string pass)
	{
		user = usernameInput.input._pKeyboardText;
		pass = passwordInput.input._pKeyboardText;
	}

	private void onLoginPressed()
	{
		// The typed values are copied into fields so that OnSigninValid can later save the
		// username that was actually submitted.
		GetLoginDetails(out this.usernameText, out this.passwordText);
		
		this._waitingForLogin = true;
		
		Facades<WebServiceFacade>.Instance.signin(
			OnSigninValid,
			OnSigninFail,
			this.usernameText,
			this.passwordText );
		
		// The spinner shows while the request runs; clearing _waitingForDownload afterwards stops
		// Update from re-showing the form at once, which leaves OnSigninFail to bring it back.
		DisplayLoadedContent(false);
		this._waitingForDownload = false;
	}
	
	private void OnSigninValid(string userId)
	{
		this._waitingForLogin = false;
		
		setLocalTextOnObject(this.popupTitle, LOCAL_KEY_PREFIX + LOCAL_KEY_VALID);
        popupMessage.visible = false;
		
		// Stored so that onShow can prefill this username on a later visit.
		Ranger.Instance.SetPastUsername(this.usernameText);	
		
		Debug.Log("VALIDATE LOGIN: valid");
		Facades<FlowFacade>.Instance.FollowLink("Login");
	}
	
	private void OnSigninFail()
	{
		this._waitingForLogin = false;
		// Brings the form back so the user can correct the details and try again.
		DisplayLoadedContent(true);
		
		setLocalTextOnObject(popupTitle, LOCAL_KEY_PREFIX + LOCAL_KEY_INVALID);
        popupMessage.visible = true;
		
		Debug.Log("VALIDATE LOGIN: fail");	
	}

	private void OnForgottenPressed()
	{
		Facades<FlowFacade>.Instance.FollowLink("Forgotten");
	}
	
	private void HidePopup()
	{
		popupMessage.visible = false;
	}
	
	/// <summary>
	/// Navigation to the new member flow only happens when no sign-in request is pending.
	/// </summary>
	private void onNewMemberPressed()
	{  
		//If we are waiting for a login response, then we must ignore this request
		if (_waitingForLogin)
		{
			Debug.LogWarning("[LoginScreen] Ignoring 'Create Ranger' button press because waiting for login response");
		}
		else
		{
			Facades<FlowFacade>.Instance.FollowLink("NewMember");
		}
	}
	
	private void DisplayDropDown(bool show)
	{
		this._isDropdownVisible = show;
	}
}
