/*
 * Handles a forgotten-password request. Activation and refresh both call onShow, which refreshes
 * the input placeholder, caches its screen rectangle and hides the popup. OnGUI draws a text field
 * over that rectangle, checks the text against the email pattern on every GUI event, and toggles
 * the valid and invalid icons. The button sends forgottenPassword only when the last check passed.
 * Both callbacks show the popup with localised text, and the success text includes the returned
 * email.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using LitJson;
using GameDefines;

public class ForgottenDetailsScreen : ScreenBase
{
		private const string LOCAL_KEY_PREFIX = "ForgottenDetailsScreen/";

		private const string LOCAL_KEY_INVALID = "RequestInvalid";
		private const string LOCAL_KEY_VALID = "RequestValid";
		private const string KEY_EMAIL = "parentEmail";

		public GUIEd_Object requestInput;
		public GUIEd_Object emailValid;
		public GUIEd_Object emailInvalid;
		public GUIEd_Object popupMessage;
		public GUIEd_Object popupTitle;

		/// <summary>
		/// Starts empty rather than null, so OnGUI takes its first branch and validates the text.
		/// </summary>
		private string inputText = string.Empty;

		private bool _isEmailValid;

		/// <summary>
		/// Null until onShow runs; OnGUI draws nothing until then.
		/// </summary>
		private Rect? requestScreenbounds;

		public GUIStyle selectFieldStyle;
		public GUIStyle inputTextFieldStyle;

		private bool _isDropdownVisible;

		private Regex emailRegex = new Regex("^\\s*(([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,125}))+([;.](([a-zA-Z0-9_\\-\\.]+)@([a-zA-Z0-9_\\-\\.]+)\\.([a-zA-Z]{2,125}))+)*\\s*$");

		private void Awake()
		{
				screen.onScreenActivated = OnScreenActivated;
				screen.onRefresh = OnRefresh;
		}

		private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
		{
				onShow();
		}

		private void OnRefresh()
		{
				onShow();
		}

		void onShow()
		{
				requestInput.Refresh(false);
				requestScreenbounds = requestInput.screenBounds;
				popupMessage.visible = false;
		}

		void OnRequestValid(string parentEmail)
		{
				string format = Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_VALID);
				// Replaces the "[parentEmail]" placeholder in the localised text with the email
				// passed to this callback.
				format = format.Replace("[" + KEY_EMAIL + "]", string.Empty + parentEmail);
				setTextOnObject(popupTitle, format);
				popupMessage.visible = true;
		}

		void OnRequestFail()
		{
				setLocalTextOnObject(popupTitle, LOCAL_KEY_PREFIX + LOCAL_KEY_INVALID);
				popupMessage.visible = true;
				Debug.Log("FORGOTTEN PASSWORD: fail");
		}

		void DisplayDropDown(bool show)
		{
				_isDropdownVisible = show;
		}

		private void onButtonPressed()
		{
        // Uses the flag from the most recent OnGUI pass, not a fresh check of inputText.
        if (_isEmailValid)
        {
            Facades<WebServiceFacade>.Instance.forgottenPassword(OnRequestValid, OnRequestFail,
						inputText
            );
        }
        else
        {
            Debug.Log("INVALID DATA");
        }
		}

		void displayFormValidation(bool valid)
		{
                emailValid.isVisible = valid;
                emailInvalid.isVisible = !valid;
        }

		public void OnGUI()
		{
				// Once a result popup is visible the field is not drawn, so editing stops until
				// onShow hides the popup.
				if (popupMessage.isVisible)
				{
						return;
				}
				if (requestScreenbounds != null && inputText != null)
				{
						inputText = GUI.TextField((Rect) requestScreenbounds, inputText, inputTextFieldStyle);
						if (emailRegex.IsMatch(inputText))
						{
								_isEmailValid = true;
						}
						else
						{
								_isEmailValid = false;
						}

                        if (emailValid != null)
                        {
                            displayFormValidation(_isEmailValid);
                        }
				}
				else if (requestScreenbounds != null)
				{
						inputText = GUI.TextField((Rect) requestScreenbounds, inputText, inputTextFieldStyle);
				}
		}
}
