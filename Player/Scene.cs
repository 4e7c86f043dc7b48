// The first scene, as Unity would load it: the objects it holds and the screens of its GUI loader, built as their
// prefabs would be (each GUI object placed in percent of its parent; each button sending its message by name).
using System.Collections.Generic;
using UnityEngine;
using YOWAPP_AssetLoaders;

public static class Scene
{
	static GameObject Node(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	public static GUIEd_Object Gui(string name, Component parent, float x, float y, float w, float h, string text = "")
	{
		GUIEd_Object o = Node(name, parent.transform).AddComponent<GUIEd_Object>();
		o.xoffsetunit = o.yoffsetunit = o.widthunit = o.heightunit = MeasurementUnit.Percent;
		o.xoffset = x;
		o.yoffset = y;
		o.width = w;
		o.height = h;
		o.guiText = text;
		return o;
	}

	public static GUIEd_Object Button(string name, Component parent, float x, float y, float w, float h, Component receiver, string action, string arg = null)
	{
		GUIEd_Object o = Gui(name, parent, x, y, w, h);
		o.gameObject.AddComponent<GUIEd_Input>().onReleaseSignals.receivers.Add(new ReceiverItem
		{
			receiver = receiver.gameObject,
			action = action,
			altArgType = arg == null ? ReceiverItem.ArgType.None : ReceiverItem.ArgType.String,
			stringArg = arg
		});
		return o;
	}

	/// <summary>
	/// A screen, built inactive so that its script's fields are set before it wakes, as a prefab's are.
	/// </summary>
	public static T Screen<T>(string name, Component loader, params string[] layers) where T : MonoBehaviour
	{
		GameObject go = Node(name, loader.transform);
		go.SetActive(false);
		go.AddComponent<GUIEd_Screen>().layerNames.AddRange(layers);
		return go.AddComponent<T>();
	}

	public static Bootstrap Build()
	{
		GameObject start = new GameObject("Bootstrap");
		start.SetActive(false);
		Bootstrap bootstrap = start.AddComponent<Bootstrap>();
		GUILoader loader = new GameObject("GUILoader").AddComponent<GUILoader>();
		bootstrap.operations.Add(loader);
		start.SetActive(true);
		LightmapSettings.lightProbes = new LightProbes { count = 1 };
		var screens = new List<MonoBehaviour>();

		LoadingScreen loading = Screen<LoadingScreen>("LoadingScreen", loader);
		loading.sceneLoader = Node("SceneLoader", loading.transform).AddComponent<SceneLoader>();
		loading.gameLoader = Node("GameLoader", loading.transform).AddComponent<SceneLoader>();
		loading.sceneLoader.signalReceiver = loading.gameLoader.signalReceiver = loading.gameObject;
		loading.gameLoader.levelName = "Main";
		Gui("LoadingText", loading, 0, 45, 100, 10, "Loading...");
		screens.Add(loading);

		StaticScreen page = Screen<StaticScreen>("StaticScreen", loader, "MenuBar", "PopupLayer");
		page.StaticTitle = Gui("Title", page, 10, 5, 80, 10);
		page.draggableWindow = Gui("Window", page, 10, 20, 80, 60);
		page.draggableWindow.gameObject.AddComponent<GUIEd_DragArea>();
		page.scrollableGUIObjectRef = Gui("Content", page.draggableWindow, 0, 0, 100, 100).gameObject.AddComponent<ScrollableGUIObject>();
		page.scrollableGUIObjectRef._dragArea = page.draggableWindow.GetComponent<GUIEd_DragArea>();
		page.StaticContent = Gui("Body", page.scrollableGUIObjectRef, 0, 0, 100, 10);
		page.StaticContent.heightunit = MeasurementUnit.Pixels;
		page.StaticButton = Button("Back", page, 10, 85, 20, 10, page, "onBackPressed");
		Button("Up", page, 92, 20, 6, 10, page, "ContentScroll", "Up");
		Button("Down", page, 92, 70, 6, 10, page, "ContentScroll", "Down");
		screens.Add(page);

		ChooseSkinScreen skin = Screen<ChooseSkinScreen>("ChooseSkinScreen", loader);
		Button("Light", skin, 10, 40, 20, 20, skin, "onColorPressed", "Light");
		Button("Dark", skin, 40, 40, 20, 20, skin, "onColorPressed", "Dark");
		screens.Add(skin);
		ChooseColorScreen colour = Screen<ChooseColorScreen>("ChooseColorScreen", loader);
		Button("Red", colour, 10, 40, 20, 20, colour, "onColorPressed", "Red");
		Button("Blue", colour, 40, 40, 20, 20, colour, "onColorPressed", "Blue");
		screens.Add(colour);
		ChooseStyleScreen style = Screen<ChooseStyleScreen>("ChooseStyleScreen", loader, "PopupLayer");
		Button("Style", style, 40, 40, 20, 20, style, "onStylePressed");
		screens.Add(style);

		PopupLayer popup = Screen<PopupLayer>("PopupLayer", loader);
		popup.background = Gui("Background", popup, 0, 0, 100, 100);
		popup.panel = Gui("Panel", popup, 20, 20, 60, 60);
		popup.contentText = Gui("PopupText", popup.panel, 5, 5, 90, 60);
		popup.left = Button("Left", popup.panel, 5, 75, 40, 20, popup, "OnButtonLeft");
		popup.right = Button("Right", popup.panel, 55, 75, 40, 20, popup, "OnButtonRight");
		popup.middle = Button("Middle", popup.panel, 30, 75, 40, 20, popup, "OnButtonMiddle");
		foreach (GUIEd_Object button in new[] { popup.left, popup.right, popup.middle })
		{
			Gui("Label", button, 0, 0, 100, 100);
		}
		popup.panel.visible = popup.background.visible = false;
		screens.Add(popup);

		GUIYowieLayer yowieLayer = Screen<GUIYowieLayer>("GUIYowieLayer", loader);
		yowieLayer._messageGui = Gui("Message", yowieLayer, 50, 50, 45, 30);
		yowieLayer._messageTextGui = Gui("MessageText", yowieLayer._messageGui, 5, 5, 90, 60);
		yowieLayer._messageButtonGui = Button("MessageButton", yowieLayer._messageGui, 60, 70, 35, 25, yowieLayer, "OnMessageButtonClicked");
		yowieLayer._messageGui.visible = false;
		screens.Add(yowieLayer);

		MenuBar menu = Screen<MenuBar>("MenuBar", loader);
		menu.infoParents = Button("Parents", menu, 2, 2, 12, 6, menu, "onButtonPressed", "Parents");
		menu.infoPartners = Button("Partners", menu, 16, 2, 12, 6, menu, "onButtonPressed", "Partners");
		menu.navHub = Button("NavHub", menu, 86, 2, 12, 6, menu, "onButtonPressed", "Hub");
		menu.iconHub = Gui("IconHub", menu.navHub, 0, 0, 100, 100);
		menu.iconLogin = Gui("IconLogin", menu.navHub, 0, 0, 100, 100);
		menu.navHelp = Button("NavHelp", menu, 72, 2, 12, 6, menu, "onButtonPressed", "Help");
		menu.navAudio = Button("NavAudio", menu, 58, 2, 12, 6, menu, "onMute");
		menu.iconAudioOn = Gui("AudioOn", menu.navAudio, 0, 0, 100, 100);
		menu.iconAudioOff = Gui("AudioOff", menu.navAudio, 0, 0, 100, 100);
		menu.rangerLevel = Gui("RangerLevel", menu, 30, 2, 12, 6);
		menu.scoreLevel = Gui("Level", menu.rangerLevel, 0, 0, 100, 100);
		menu.rangerCrystals = Gui("RangerCrystals", menu, 44, 2, 12, 6);
		menu.scoreCrystals = Gui("Crystals", menu.rangerCrystals, 0, 0, 100, 100);
		screens.Add(menu);

		LoginScreen login = Screen<LoginScreen>("LoginScreen", loader, "MenuBar", "PopupLayer");
		login.loginForm = Gui("LoginForm", login, 30, 20, 40, 40);
		login.usernameInput = Gui("Username", login.loginForm, 0, 0, 100, 40);
		login.passwordInput = Gui("Password", login.loginForm, 0, 50, 100, 40);
		login.usernameInput.gameObject.AddComponent<GUIEd_Input>().keyboardInput = true;
		login.passwordInput.gameObject.AddComponent<GUIEd_Input>().keyboardInput = true;
		login.loginButton = Button("LoginButton", login, 40, 65, 20, 8, login, "onLoginPressed");
		Button("ForgottenButton", login, 10, 80, 30, 8, login, "OnForgottenPressed");
		Button("NewMemberButton", login, 60, 80, 30, 8, login, "onNewMemberPressed");
		login.loadSpinner = Gui("LoginSpinner", login, 45, 45, 10, 10);
		login.popupMessage = Button("LoginPopup", login, 20, 30, 60, 30, login, "HidePopup");
		login.popupTitle = Gui("LoginPopupTitle", login.popupMessage, 5, 5, 90, 50);
		screens.Add(login);

		ForgottenDetailsScreen forgotten = Screen<ForgottenDetailsScreen>("ForgottenDetailsScreen", loader, "MenuBar");
		forgotten.requestInput = Gui("EmailInput", forgotten, 30, 30, 40, 8);
		forgotten.emailValid = Gui("EmailValid", forgotten, 71, 30, 4, 8);
		forgotten.emailInvalid = Gui("EmailInvalid", forgotten, 71, 30, 4, 8);
		Button("SendButton", forgotten, 40, 50, 20, 8, forgotten, "onButtonPressed");
		forgotten.popupMessage = Gui("ForgottenPopup", forgotten, 20, 30, 60, 30);
		forgotten.popupTitle = Gui("ForgottenPopupTitle", forgotten.popupMessage, 5, 5, 90, 50);
		screens.Add(forgotten);

		ResetPasswordScreen reset = Screen<ResetPasswordScreen>("ResetPasswordScreen", loader);
		reset.introText = Gui("ResetIntro", reset, 10, 10, 80, 10);
		reset.inputForm = Gui("ResetForm", reset, 30, 25, 40, 30);
		reset.passwordInput = Gui("NewPassword", reset.inputForm, 0, 0, 100, 40);
		reset.confirmInput = Gui("ConfirmPassword", reset.inputForm, 0, 50, 100, 40);
		reset.confirmValid = Gui("ConfirmValid", reset.inputForm, 101, 50, 10, 40);
		reset.confirmInvalid = Gui("ConfirmInvalid", reset.inputForm, 101, 50, 10, 40);
		reset.menuButtons = Gui("ResetButtons", reset, 30, 60, 40, 10);
		Button("ResetSend", reset.menuButtons, 0, 0, 100, 100, reset, "onButtonPressed", "Send");
		reset.loadSpinner = Gui("ResetSpinner", reset, 45, 45, 10, 10);
		reset.popupMessage = Gui("ResetPopup", reset, 20, 75, 60, 20);
		reset.popupTitle = Gui("ResetPopupTitle", reset.popupMessage, 5, 5, 90, 90);
		screens.Add(reset);

		DeactivateScreen deactivate = Screen<DeactivateScreen>("DeactivateScreen", loader);
		deactivate.introText = Gui("DeactivateIntro", deactivate, 10, 10, 80, 20);
		deactivate.inputForm = Gui("DeactivateForm", deactivate, 30, 35, 40, 20);
		deactivate.menuButtons = Gui("DeactivateButtons", deactivate, 30, 60, 40, 10);
		Button("DeactivateSend", deactivate.menuButtons, 0, 0, 100, 100, deactivate, "onButtonPressed", "Send");
		deactivate.loadSpinner = Gui("DeactivateSpinner", deactivate, 45, 45, 10, 10);
		deactivate.popupMessage = Gui("DeactivatePopup", deactivate, 20, 75, 60, 20);
		deactivate.popupTitle = Gui("DeactivatePopupTitle", deactivate.popupMessage, 5, 5, 90, 90);
		screens.Add(deactivate);

		ConfirmPopupScreen confirm = Screen<ConfirmPopupScreen>("ConfirmPopupScreen", loader);
		GUIEd_Screen confirmScreen = confirm.GetComponent<GUIEd_Screen>();
		confirmScreen.overlay = confirmScreen.modal = true;
		confirm.popupMessage = Gui("ConfirmMessage", confirm, 25, 25, 50, 30);
		confirm.buttonLeft = Button("ConfirmLogout", confirm, 25, 60, 20, 10, confirm, "OnLogout");
		confirm.buttonRight = Gui("ConfirmStay", confirm, 55, 60, 20, 10);
		confirm.buttonClose = Gui("ConfirmClose", confirm, 72, 25, 3, 4);
		confirm.spinner = Gui("ConfirmSpinner", confirm, 45, 45, 10, 10);
		screens.Add(confirm);

		ChooseRangerScreen ranger = Screen<ChooseRangerScreen>("ChooseRangerScreen", loader, "MenuBar");
		Button("Boy", ranger, 20, 40, 25, 30, ranger, "onRangerPressed", "BOY");
		Button("Girl", ranger, 55, 40, 25, 30, ranger, "onRangerPressed", "GIRL");
		screens.Add(ranger);

		foreach (MonoBehaviour screen in screens)
		{
			screen.gameObject.SetActive(true);
		}
		new GameObject("GUIYowie").AddComponent<GUIYowie>();
		return bootstrap;
	}
}
