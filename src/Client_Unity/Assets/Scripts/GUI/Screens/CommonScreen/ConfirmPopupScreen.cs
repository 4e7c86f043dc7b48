/*
 * Logs the ranger out once the web service's database queue is empty. If the queue is not empty,
 * the popup swaps its message and buttons for a spinner, and Update polls each frame until the
 * queue drains.
 */
using UnityEngine;
using LitJson;

public class ConfirmPopupScreen : ScreenBase
{
	public GUIEd_Object popupMessage;
	public GUIEd_Object buttonLeft;
	public GUIEd_Object buttonRight;
	public GUIEd_Object buttonClose;
	public GUIEd_Object spinner;
	
	private bool _isWaitingForSave;

	void Awake()
	{
		this.screen.onScreenActivated = OnScreenActivated;
	}
	
	private void OnScreenActivated(JsonData locationData, string link, JsonData linkData)
	{
		// Reactivating while a save is still pending keeps the spinner instead of the buttons.
		showContent(_isWaitingForSave);
	}
	
	private void showContent(bool isWaiting)
	{
		popupMessage.visible = !isWaiting;
		buttonLeft.visible = !isWaiting;
		buttonRight.visible = !isWaiting;
		buttonClose.visible = !isWaiting;
		spinner.visible = isWaiting;
	}
	
	private void OnLogout()
	{
		if (Facades<WebServiceFacade>.Instance.GetDatabaseQueueLength() == 0)
		{
			FinishLogout();
		}
		else
		{
			_isWaitingForSave = true;
			showContent(_isWaitingForSave);
		}
	}
	
	private void FinishLogout()
	{
		// Cleared first so Update does not call FinishLogout again on later frames.
		_isWaitingForSave = false;
		
		Ranger.Instance.SignOut();
		Facades<FlowFacade>.Instance.FollowLink("Logout");
	}
	
	private void Update()
	{
		if (_isWaitingForSave && Facades<WebServiceFacade>.Instance.GetDatabaseQueueLength() == 0)
		{
			FinishLogout();
		}
	}
}
