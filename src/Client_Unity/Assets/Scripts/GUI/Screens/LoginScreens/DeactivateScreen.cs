/*
 * Shows a spinner until the web service's operation queue reports complete, then reveals the form
 * with an intro text that carries the username. Pressing Send asks the web service to deactivate
 * the account. On success OnRequestValid hides the menu buttons and swaps the intro text, and on
 * failure OnRequestFail shows a popup. Any other button name is followed as a flow link.
 */
using UnityEngine;
using LitJson;

public class DeactivateScreen : ScreenBase
{
	private const string KEY_USERNAME = "username";
	private const string LOCAL_KEY_INTRO = "ContentText";
	private const string LOCAL_KEY_INVALID = "RequestInvalid";
	private const string LOCAL_KEY_VALID = "RequestValid";

	private const string LOCAL_KEY_PREFIX = "DeactivateScreen/";

	public GUIEd_Object inputForm;
	public GUIEd_Object menuButtons;
	public GUIEd_Object introText;
	public GUIEd_Object popupMessage;
	public GUIEd_Object popupTitle;
	public GUIEd_Object loadSpinner;
	private string username = string.Empty;
	
	private bool _waitingForDownload = true;

	private void Awake()
	{
		this.screen.onScreenActivated = OnScreenActivated;
		this.screen.onRefresh = OnRefresh;
	}

	private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		// Grab the values from the screen manager.
		username = ExternalMessageHandler.Instance.inputUsername;
		// Reset on each activation so Update polls again; onShow clears it, so the content is
		// revealed only once per activation.
		_waitingForDownload = true;
		
		DisplayLoadedContent(false);
	}
	
	private void OnRefresh()
	{
		
	}
	
	private void Update()
	{
		if (_waitingForDownload && Facades<WebServiceFacade>.Instance != null && Facades<WebServiceFacade>.Instance.OperationQueueComplete())
		{
			onShow();
		}
	}
	
	private void onShow()
	{
		_waitingForDownload = false;
		
		DisplayLoadedContent(true);
		
		string message = Facades<LocalisationFacade>.Instance.GetString(LOCAL_KEY_PREFIX + LOCAL_KEY_INTRO);
		// Replaces the [username] placeholder in the localised intro with the name read on
		// activation.
		message = message.Replace("[username]", "" + username);
		setTextOnObject(introText, message);
		popupMessage.visible = false;
	}
	
	private void DisplayLoadedContent(bool contentLoaded)
	{
		loadSpinner.visible = !contentLoaded;
		inputForm.visible = contentLoaded;
		menuButtons.visible = contentLoaded;
	}
	
	private void OnRequestValid(string username)
	{
		menuButtons.visible = false;
		
		setLocalTextOnObject(introText, LOCAL_KEY_PREFIX + LOCAL_KEY_VALID);
	}
	
	private void OnRequestFail()
	{
		setLocalTextOnObject(popupTitle, LOCAL_KEY_PREFIX + LOCAL_KEY_INVALID);
		popupMessage.visible = true;
		Debug.Log("RESET PASSWORD: fail");
	}

	private void onButtonPressed(string flow)
	{
		Debug.Log("FLOW: " + flow);
		
		switch (flow)
		{
		case "Send":
			// The outcome comes only through these callbacks; the screen stays unchanged until one
			// of them runs.
			Facades<WebServiceFacade>.Instance.deactivate(OnRequestValid, OnRequestFail);
			break;
		default:	
			Facades<FlowFacade>.Instance.FollowLink(flow);
			break;
		}
	}
	
}
