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

		StaticScreen page = Screen<StaticScreen>("StaticScreen", loader, "PopupLayer");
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

		foreach (MonoBehaviour screen in screens)
		{
			screen.gameObject.SetActive(true);
		}
		new GameObject("GUIYowie").AddComponent<GUIYowie>();
		return bootstrap;
	}
}
