/*
 * Runs the account registration form. On first activation it asks the web service for a generated
 * username and shows a spinner; Update then polls until generation is done and calls onShow.
 * onShow resets the form and caches each input placeholder's screen rectangle. OnGUI draws
 * immediate-mode fields over those rectangles, copies typed text back into fields, and updates the
 * email and confirm flags and icons on every GUI event. Saving checks the inputs in a fixed order.
 * It then either shows a localised alert through a GUIYowie client created on activation, or calls
 * register; success follows the Save link. _isGenerating lets only one username request run at a
 * time.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using LitJson;
using GameDefines;

public class EnterDetailsScreen : ScreenBase
{
		/// <summary>
		/// Prefixed keys: the skip popup uses "EnterDetailsScreen/SkipMessage", and each error name
		/// is prefixed with "Alert/" before lookup.
		/// </summary>
		private const string LOCAL_KEY_PREFIX = "EnterDetailsScreen/";

		private const string LOCAL_KEY_SKIP = "SkipMessage";
		
		private const string LOCAL_ERROR_PASSWORD = "InvalidPassword";
		private const string LOCAL_ERROR_EMAIL = "InvalidParentEmail";
		private const string LOCAL_ERROR_CONFIRM = "InvalidEmailConfirm";
		private const string LOCAL_ERROR_USERNAME= "InvalidUsername";
		private const string LOCAL_ERROR_PREFIX = "Alert/";


    #region Assigned Prefabs And Valididty Checking.
		public GUIEd_Object avatarPortraitArea;

		public GUIEd_Object usernameInput;
		public GUIEd_Object passwordInput;
		public GUIEd_Object emailInput;
		public GUIEd_Object confirmInput;


		public GUIEd_Object emailValid;
		public GUIEd_Object emailInvalid;

		public GUIEd_Object confirmValid;
		public GUIEd_Object confirmInvalid;

		public GUIEd_Object popupMessage;
		public GUIEd_Object popupTitle;

		public GUIEd_Object menuButtons;
		public GUIEd_Object inputForm;
		public GUIEd_Object loadSpinner;
    #endregion

		/// <summary>
		/// Each stays null until onShow caches it; OnGUI skips a field while its rectangle is null.
		/// </summary>
		private Rect? usernameScreenbounds;
		private Rect? passwordScreenbounds;
		private Rect? emailScreenbounds;
		private Rect? confirmScreenbounds;

		/// <summary>
		/// Unlike the other texts this starts null, and OnScreenActivated treats null as meaning no
		/// username yet, so it starts generation.
		/// </summary>
		private string usernameText;
		private string passwordText = string.Empty;
		private string emailText = string.Empty;
		private string confirmText = string.Empty;

		public GUIStyle inputTextFieldStyle;

		private bool _trySave;
		private bool _showPassword;

		/// <summary>
		/// Set when a generate request is sent and cleared in onGenerateValid, which onGenerateFail
		/// also calls, so failure releases it too.
		/// </summary>
		private bool _isGenerating;

		private bool _isUsernameValid;
		private bool _isPasswordValid;
		private bool _isEmailValid;
		private bool _isConfirmValid;

		/// <summary>
		/// Keeps Update polling until onShow clears it.
		/// </summary>
		private bool _waitingForDownload = true;

		/// <summary>
		/// Used twice: live in OnGUI for the tick icons, and again in GetErrorMessage when saving.
		/// </summary>
		private Regex emailRegex = new Regex("^\\s*(([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,125}))+([;.](([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,125}))+)*\\s*$");
		
		//The GUI Yowie client used to show messages on this screen.
		private int _guiYowieClientId = 0;

		private void Awake()
		{
				screen.onScreenActivated = OnScreenActivated;
				screen.onRefresh = OnRefresh;
				screen.onScreenDeactivated = OnScreenDeactivated;
		}

		private void OnScreenDeactivated()
		{
				if(avatarPortraitArea != null)
				{
					AvatarPortrait.clearPortrait();
				}

				if(GUIYowie.Instance != null)
				{
					GUIYowie.Instance.DestroyClient(ref _guiYowieClientId);
				}
		}

		private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
		{
				popupMessage.visible = false;
        // First visit: request a username using the ranger's gender, or BOY when there is no
        // ranger, and hide the form behind the spinner. Later visits go straight to onShow.
        if (usernameText == null)
        {
            if (Ranger.Instance != null)
            {
                GenerateUsername(Ranger.Instance.Gender, usernameText);
            }
            else
            {
                GenerateUsername(GENDER.BOY, usernameText);
            }
            DisplayLoadedContent(false);
        }
        else
        { 
				onShow();
        }
        // When the avatar is in the scene, the camera focuses on it and the welcome flag is set;
        // otherwise a portrait is drawn into the portrait area.
        if (YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
		{
                WelcomeRangerScreen.WAS_FOCUSED_ON_AVATAR_PRIOR_FLAG = true;
				HubCameraManager.Instance.focusCameraOn(YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject().transform, true, 0.75f);
        }
        else if (avatarPortraitArea != null)
        {
            AvatarPortrait.showPortrait(avatarPortraitArea.screenBounds, false);
        }

				if(GUIYowie.Instance != null && _guiYowieClientId == 0)
				{
						_guiYowieClientId = GUIYowie.Instance.CreateClient();
				}

				// Font size is 35% of the username box height; for example, an 80-pixel box gives
				// 28.
				inputTextFieldStyle.fontSize = (int) (usernameInput.screenBounds.height * 0.35f);
		}

		private void OnRefresh()
		{
		}

		void Update()
		{
        // Once generation is not running, an empty username triggers another request; otherwise
        // the form is shown. Because onGenerateFail also fills the text, a failure still lets the
        // form appear.
        if(_waitingForDownload && !_isGenerating) { 
				if(usernameText == null || usernameText == string.Empty)
					GenerateUsername(Ranger.Instance.Gender, usernameText);
				else
					onShow();
        }
		}

		void onShow()
		{
				// Clearing this stops Update from calling onShow again.
				_waitingForDownload = false;
				DisplayLoadedContent(true);

				// For a ranger without an account, this asks for a new username and clears the
				// three text fields. The request is dropped if another generate request is still
				// running.
				ResetFormData();

				popupMessage.visible = false;
				hideFormValidation();

				// Each placeholder is refreshed before its bounds are read, so the cached
				// rectangles match the current layout.
				usernameInput.Refresh(false);
				usernameScreenbounds = usernameInput.screenBounds;

				passwordInput.Refresh(false);
				passwordScreenbounds = passwordInput.screenBounds;

				emailInput.Refresh(false);
				emailScreenbounds = emailInput.screenBounds;

				confirmInput.Refresh(false);
				confirmScreenbounds = confirmInput.screenBounds;
		}

		void DisplayLoadedContent(bool contentLoaded)
		{
				loadSpinner.visible = !contentLoaded;
				inputForm.visible = contentLoaded;
				menuButtons.visible = contentLoaded;
		}

		void ResetFormData()
		{
				if (!Ranger.Instance.hasAccount)
				{
						GenerateUsername(Ranger.Instance.Gender);
						passwordText = string.Empty;
						emailText = string.Empty;
						confirmText = string.Empty;
				}
		}

		private void onGeneratePressed()
		{
				GenerateUsername(Ranger.Instance.Gender);
		}

		private void GenerateUsername(GENDER gender, string username = null)
		{
				if (!_isGenerating && Facades<WebServiceFacade>.Instance != null)
				{
						_isGenerating = true;
						// The gender goes as its enum name; username may be null.
						Facades<WebServiceFacade>.Instance.generateUsername(onGenerateValid, onGenerateFail,
								gender.ToString(),
								username
						);
				}
		}

		void onGenerateValid(string suggestion)
		{
				resetUsername(suggestion);
				_isGenerating = false;
				_isUsernameValid = true;
		}

		void onGenerateFail()
		{
				Debug.LogError("GENERATE USERNAME: fail");
				// Routed through onGenerateValid so _isGenerating is cleared and placeholder text
				// is shown, then the username is marked invalid so saving is refused.
				onGenerateValid("Failed To Generate Name");
				_isUsernameValid = false;
		}

		void resetUsername(string username)
		{
				usernameText = username;
				// Also written to the ranger, which register receives as Ranger.Instance.
				Ranger.Instance.Username = username;
		}

		private void onSavePressed()
		{
				// An open skip popup blocks saving.
				if (popupMessage.visible) return;
				_trySave = true;
				// Returns the name of the first failed check, or null when all pass.
				var error = GetErrorMessage();
				if (error != null)
				{
						Debug.LogError("INVALID DATA: " + Facades<LocalisationFacade>.Instance.GetString(LOCAL_ERROR_PREFIX + error));
						if(GUIYowie.Instance != null)
						{
								GUIYowie.Instance.ShowMessage(_guiYowieClientId, Facades<LocalisationFacade>.Instance.GetString(LOCAL_ERROR_PREFIX + error), true);
						}

				}
				else
				{
						Facades<WebServiceFacade>.Instance.register(onRegisterValid, onRegisterFail,
								Ranger.Instance,
								passwordText,
								emailText
						);
				}
		}

		void onRegisterValid(string userId)
		{
				OnSigninValid(userId);
		}

		/// <summary>
		/// Every register failure shows the username alert.
		/// </summary>
		void onRegisterFail()
		{
				Debug.Log("REGISTER: fail");
				if(GUIYowie.Instance != null)
				{
						GUIYowie.Instance.ShowMessage(_guiYowieClientId, Facades<LocalisationFacade>.Instance.GetString(LOCAL_ERROR_PREFIX + LOCAL_ERROR_USERNAME), true);
				}
		}

		void OnSigninValid(string userId)
		{
				Facades<FlowFacade>.Instance.FollowLink("Save");
		}

		string GetErrorMessage()
		{

				// Checks run in order: username, password length, email pattern, confirm match.
				// For example, a 4-character password reports InvalidPassword even when the email
				// is also bad.
				if (!_isUsernameValid)
				{
						return LOCAL_ERROR_USERNAME;
				}
				// Passwords need at least 5 characters; "abcd" fails.
				if (passwordText.Length < 5)
				{
						return LOCAL_ERROR_PASSWORD;
				}
				if (!emailRegex.IsMatch(emailText))
				{
						return LOCAL_ERROR_EMAIL;
				}
				if (emailText != confirmText)
				{
						return LOCAL_ERROR_CONFIRM;
				}

				return null;
		}

		private void onBackPressed()
		{
				if (popupMessage.visible) return;
				Facades<FlowFacade>.Instance.FollowLink("Back");
		}

		private void onSkipPressed()
		{
				if (popupMessage.visible) return;
				// The skip popup uses two buttons, sets its title from the localised skip message,
				// and hides the avatar portrait.
				PopupLayer.Instance.buttonLayout = PopupLayer.ButtonLayout.Two;
				PopupLayer.Instance.RefreshButtonLayout();
				setLocalTextOnObject(popupTitle, LOCAL_KEY_PREFIX + LOCAL_KEY_SKIP);
				popupMessage.visible = true;
				AvatarPortrait.clearPortrait();
		}

		private void onShowPressed()
		{
				_showPassword = !_showPassword;
		}

		void displayFieldValidation(DetailValidation field, bool valid)
		{
				// Only EMAIL and CONFIRM change icons; any other value does nothing.
				switch (field)
				{
						case DetailValidation.EMAIL:
								{
										emailValid.visible = valid;
										emailInvalid.visible = !valid;
										break;
								}
						case DetailValidation.CONFIRM:
								{
										confirmValid.visible = valid;
										confirmInvalid.visible = !valid;
										break;
								}
				}
		}

		void displayFormValidation()
		{
			emailValid.visible = _isEmailValid;
			emailInvalid.visible = !_isEmailValid;

			confirmValid.visible = _isConfirmValid;
			confirmInvalid.visible = !_isConfirmValid;
		}

		void hideFormValidation()
		{
				emailValid.visible = false;
				emailInvalid.visible = false;

				confirmValid.visible = false;
				confirmInvalid.visible = false;
		}

		public void OnGUI()
		{
				// Drawing stops while the popup, the spinner or a GUIYowie message is up, so the
				// fields take no input underneath them.
				if (popupMessage.visible || loadSpinner.visible || (GUIYowie.Instance != null && GUIYowie.Instance.IsAnyMessageShown))
				{
						return;
				}
				if (usernameScreenbounds != null && usernameText != null)
				{
						// The username is only ever a label; it changes through generation, not
						// typing.
						GUI.Label((Rect)usernameScreenbounds, usernameText, inputTextFieldStyle);
				}
				if (passwordScreenbounds != null && passwordText != null)
				{
						// Four cases: visible or masked, each either editable when the placeholder
						// is interactive or a read-only label.
						if (_showPassword)
						{
								if (passwordInput != null && passwordInput.isInteractive)
								{
										passwordText = GUI.TextField((Rect)passwordScreenbounds, passwordText, inputTextFieldStyle);
								}
								else
								{
										GUI.Label((Rect)passwordScreenbounds, passwordText, inputTextFieldStyle);
								}
						}
						else
						if (passwordInput != null && passwordInput.isInteractive)
						{
								passwordText = GUI.PasswordField((Rect)passwordScreenbounds, passwordText, '*', inputTextFieldStyle);
						}
						else
						{
								// The read-only mask shows one asterisk per character.
								GUI.Label((Rect)passwordScreenbounds, new string('*', this.passwordText.Length), inputTextFieldStyle);
						}

						// Set whenever the password is drawn; saving checks the length instead.
						_isPasswordValid = true;
				}
				if (emailScreenbounds != null && emailText != null)
				{
						if (emailInput != null && emailInput.isInteractive)
						{
								emailText = GUI.TextField((Rect)emailScreenbounds, emailText, inputTextFieldStyle);
						}
						else
						{
								GUI.Label((Rect)emailScreenbounds, emailText, inputTextFieldStyle);
						}

						// Confirm counts as valid only when the email matches the pattern and the
						// two texts are equal. It uses confirmText as last edited, because the
						// confirm field is drawn after this check.
						if (emailRegex.IsMatch(emailText))
						{
								_isEmailValid = true;
								if (confirmText == emailText)
								{
										_isConfirmValid = true;
								}
								else
								{
										_isConfirmValid = false;
								}
						}
						else
						{
								_isEmailValid = false;
								_isConfirmValid = false;
						}
                        if (emailValid != null)
                        {
                            displayFieldValidation(DetailValidation.EMAIL, _isEmailValid);
                        }
                        if (confirmValid != null)
                        {
                            displayFieldValidation(DetailValidation.CONFIRM, _isConfirmValid);
                        }
				}

				//NOTE: We stop GUI controls being processed when messages are shows so they don't try processing input at the same time.
				if(GUIYowie.Instance == null || GUIYowie.Instance.IsAnyMessageShown == false)
				{
						if(confirmScreenbounds != null && confirmText != null)
						{
								if(confirmInput != null && confirmInput.isInteractive)
								{
										confirmText = GUI.TextField((Rect) confirmScreenbounds, confirmText, inputTextFieldStyle);
								}
								else
								{
										GUI.Label((Rect) confirmScreenbounds, confirmText, inputTextFieldStyle);
								}
						}
				}
		}
}
