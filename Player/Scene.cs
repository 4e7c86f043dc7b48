// The first scene, as Unity would load it: the objects it holds and the screens of its GUI loader, built as their
// prefabs would be (each GUI object placed in percent of its parent; each button sending its message by name).
using System.Collections.Generic;
using UnityEngine;
using YOWAPP_AssetLoaders;

public static partial class Scene
{
	static GameObject Node(string name, Transform parent)
	{
		// The new object starts at the world origin, and assigning transform.parent keeps its
		// world position, so it stays at the origin under any parent.
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// A GUI object placed and sized in percent of its parent. Text defaults to empty, and
	/// Program's on-screen listing skips objects whose text is empty.
	/// </summary>
	public static GUIEd_Object Gui(string name, Component parent, float x, float y, float w, float h, string text = "")
	{
		GUIEd_Object o = Node(name, parent.transform).AddComponent<GUIEd_Object>();
		// The chained assignment puts all four units in percent.
		o.xoffsetunit = o.yoffsetunit = o.widthunit = o.heightunit = MeasurementUnit.Percent;
		o.xoffset = x;
		o.yoffset = y;
		o.width = w;
		o.height = h;
		o.guiText = text;
		return o;
	}

	/// <summary>
	/// A GUI object with no text whose input, on release, sends the message named by action to the
	/// receiver's game object. With no arg it sends no argument; otherwise it sends arg as a
	/// string. For example, the Up button sends ContentScroll with "Up".
	/// </summary>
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
	/// Builds through the string overload with no argument, then changes the first release receiver
	/// to carry an int. For example, HabitatLeft sends onEnvironmentScrollPressed with -1.
	/// </summary>
	public static GUIEd_Object Button(string name, Component parent, float x, float y, float w, float h, Component receiver, string action, int arg)
	{
		// Passing no arg here first sets the receiver's type to None, which the next lines
		// replace.
		GUIEd_Object o = Button(name, parent, x, y, w, h, receiver, action);
		o.input.onReleaseSignals.receivers[0].altArgType = ReceiverItem.ArgType.Int;
		o.input.onReleaseSignals.receivers[0].intArg = arg;
		return o;
	}

	static GUIEd_Object Input(string name, Component parent, float x, float y, float w, float h)
	{
		// A text-entry box: keyboard input is on and it has no receivers.
		GUIEd_Object o = Gui(name, parent, x, y, w, h);
		o.gameObject.AddComponent<GUIEd_Input>().keyboardInput = true;
		return o;
	}

	/// <summary>
	/// A screen, built inactive so that its script's fields are set before it wakes, as a prefab's are.
	/// </summary>
	public static T Screen<T>(string name, Component loader, params string[] layers) where T : MonoBehaviour
	{
		// Screens hang under the GUI loader.
		GameObject go = Node(name, loader.transform);
		// The object is made inactive before any component is added, so neither GUIEd_Screen nor T
		// wakes until the caller activates it. Build does that for every listed screen at once.
		go.SetActive(false);
		// The layers are names of other screens built here, such as MenuBar and PopupLayer; with
		// none given, the list stays empty.
		go.AddComponent<GUIEd_Screen>().layerNames.AddRange(layers);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The sticker book: its scene of six habitats above a strip of sticker buttons, and its popups.
	/// </summary>
	static StickerbookScreen StickerBook(GUILoader loader)
	{
		StickerbookScreen book = Screen<StickerbookScreen>("StickerbookScreen", loader, "MenuBar", "PopupLayer");
		// The habitat scene fills the full width from 10 to 70 percent down the screen.
		StickerScene scene = book.scene = Gui("StickerScene", book, 0, 10, 100, 60).gameObject.AddComponent<StickerScene>();
		scene.titleText = Gui("HabitatTitle", book, 30, 10, 40, 6);
		Button("HabitatLeft", book, 2, 35, 5, 10, scene, "onEnvironmentScrollPressed", -1);
		Button("HabitatRight", book, 93, 35, 5, 10, scene, "onEnvironmentScrollPressed", 1);
		Button("BookHut", book, 2, 11, 10, 7, book, "OnHutPressed");
		GUIEd_Object strip = Gui("StickerStrip", book, 10, 75, 80, 20);
		book.dragArea = strip.gameObject.AddComponent<GUIEd_DragArea>();
		GUIEd_Object scroll = Gui("StickerScroll", strip, 0, 0, 100, 100);
		scroll.gameObject.AddComponent<ScrollableGUIObject>()._dragArea = book.dragArea;
		// One habitat per value of the Environment enum. Each gets a full-size StickerEnvironment
		// in the scene, a container in the sticker strip, and a tab.
		var types = (StickerData.Environment[])System.Enum.GetValues(typeof(StickerData.Environment));
		scene.environments = new StickerEnvironment[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			string habitat = types[i].ToString();
			scene.environments[i] = Gui(habitat, scene, 0, 0, 100, 100).gameObject.AddComponent<StickerEnvironment>();
			scene.environments[i].type = types[i];
			GUIEd_Object container = Gui("Container_" + habitat, scroll, 0, 0, 100, 100);
			// Reflection stores the container in the public field "container_" plus the habitat
			// name. Each enum value needs such a field: GetField otherwise returns null, and
			// SetValue then throws.
			typeof(StickerbookScreen).GetField("container_" + habitat).SetValue(book, container);
			// Tabs sit just above the strip at y 69 and step 13 percent; for example, i = 2 puts
			// the tab at x 36. Each tab sends its habitat index as an int.
			Button("Tab_" + habitat, book, 10 + i * 13, 72 - 3, 12, 3, scene, "EnvironmentTabPressed", i);
		}
		// Both arrows send the same message; only the string "Back" or "Next" tells them apart.
		book.stickerArrowLeft = Button("StripLeft", book, 2, 80, 6, 10, book, "OnStickerScrollPressed", "Back");
		book.stickerArrowRight = Button("StripRight", book, 92, 80, 6, 10, book, "OnStickerScrollPressed", "Next");
		book.stickerContainer = Gui("PlacedStickers", book, 0, 0, 100, 100);

		// Unlike Gui, the prefab's own GUIEd_Object keeps its component's default units; only
		// width and height are set to 100.
		GameObject buttonPrefab = PlayerLoop.Prefab("StickerButton");
		GUIEd_Object button = buttonPrefab.AddComponent<GUIEd_Object>();
		button.width = button.height = 100;
		buttonPrefab.AddComponent<GUIEd_Input>();
		StickerButton sticker = buttonPrefab.AddComponent<StickerButton>();
		// The image, lock panel and two icons overlay the top of the button, with the level and
		// crystal labels side by side along its bottom 30 percent.
		sticker.stickerImage = Gui("StickerImage", button, 0, 0, 100, 100);
		sticker.panel = Gui("LockPanel", button, 0, 0, 100, 100);
		sticker.code = Gui("CodeIcon", button, 0, 0, 30, 30);
		sticker.timed = Gui("TimedIcon", button, 0, 0, 30, 30);
		sticker.levelLabel = Gui("LevelLabel", button, 0, 70, 50, 30);
		sticker.crystalsLabel = Gui("CrystalsLabel", button, 50, 70, 50, 30);
		book.stickerButtonPrefab = button;

		GameObject placedPrefab = PlayerLoop.Prefab("Sticker");
		GUIEd_Object placed = placedPrefab.AddComponent<GUIEd_Object>();
		placed.width = placed.height = 60;
		Sticker handles = placedPrefab.AddComponent<Sticker>();
		handles.handle_Container = Gui("Handles", placed, 0, 0, 100, 100);
		// The handles are 20 percent squares outside the sticker's edges: vertical flip above
		// left, horizontal flip above right, rotate below right.
		handles.handle_FlipVertical = Gui("FlipVertical", placed, -20, -20, 20, 20);
		handles.handle_FlipHorizontal = Gui("FlipHorizontal", placed, 100, -20, 20, 20);
		handles.handle_Rotate = Gui("Rotate", placed, 100, 100, 20, 20);
		book.stickerPrefab = placed;

		book.loadSpinner = Gui("BookSpinner", book, 45, 40, 10, 10);
		book.popup_Fade = Gui("Fade", book, 0, 0, 100, 100);
		book.popup_AnimalInfo = Gui("AnimalInfo", book, 15, 15, 70, 70);
		Transform info = book.popup_AnimalInfo.transform;
		// Each name becomes a field "animalInfo" plus the name, set by reflection, so every listed
		// name needs a matching public field on StickerbookScreen. The rows stack 6 percent apart
		// at the right of the popup: Description, at index 7, sits at y 42, and the last row ends
		// at 84.
		string[] fields = { "Image", "Name", "Latin", "LatinLabel", "Eats", "EatsLabel", "Conservation", "Description", "Status", "Found", "FoundLabel", "BannerColor", "Endangered", "NewRescueTitle" };
		for (int i = 0; i < fields.Length; i++)
		{
			typeof(StickerbookScreen).GetField("animalInfo" + fields[i]).SetValue(book, Gui("AnimalInfo" + fields[i], info, 40, i * 6, 55, 6));
		}
		book.animalVideo = Gui("AnimalVideo", info, 0, 0, 35, 50);
		// The close button sits in the popup's top right corner and calls HideAnimalInfo.
		Button("AnimalInfoClose", info, 90, 0, 10, 8, book, "HideAnimalInfo");
		book.popup_CodeInvalid = Gui("StickerCodeInvalid", book, 25, 30, 50, 30, "That code doesn't work.");
		Button("StickerCodeInvalidClose", book.popup_CodeInvalid, 90, 0, 10, 15, book, "HideAllPopups");
		book.popup_EnterCode = Gui("EnterCode", book, 25, 30, 50, 30);
		book.enterCodeTitle = Gui("StickerEnterCodeTitle", book.popup_EnterCode, 5, 5, 90, 20);
		book.codeHint = Gui("StickerCodeHint", book.popup_EnterCode, 5, 25, 90, 20);
		// The code box uses Input, so it takes typing but sends nothing.
		book.codeInputArea = Input("StickerCodeInput", book.popup_EnterCode, 5, 50, 90, 20);
		Button("StickerCodeOk", book.popup_EnterCode, 35, 75, 30, 20, book, "EnterCodeClicked");
		book.guiSkin = new GUISkin();
		return book;
	}

	static Transform Point(string name, Transform parent, float x, float y, float z)
	{
		// The position is set after parenting and is a world position, so the given coordinates do
		// not depend on where the parent sits.
		Transform t = Node(name, parent).transform;
		t.position = new Vector3(x, y, z);
		return t;
	}

	/// <summary>
	/// An avatar model: the named parts its avatar code looks up, each drawn by a renderer, walked by an agent.
	/// </summary>
	static GameObject Avatar(string name, params string[][] parts)
	{
		// Adds the agent, animator and player controls, with foot nodes at the model's origin.
		GameObject avatar = PlayerLoop.Prefab(name);
		avatar.AddComponent<NavMeshAgent>();
		avatar.AddComponent<Animator>();
		ExteriorPlayerControls controls = avatar.AddComponent<ExteriorPlayerControls>();
		controls.leftFoot = Node("LeftFoot", avatar.transform).transform;
		controls.rightFoot = Node("RightFoot", avatar.transform).transform;
		// All path arrays are flattened into one sequence of slash-separated paths.
		foreach (string path in System.Linq.Enumerable.SelectMany(parts, p => p))
		{
			Transform node = avatar.transform;
			foreach (string step in path.Split('/'))
			{
				// Each step reuses an existing child of that name or makes it, so paths sharing a
				// prefix share nodes; "A/B" and "A/C" hang under one A.
				node = node.Find(step) ?? Node(step, node).transform;
			}
			// Only the last node of each path gets a renderer, and only once, so a repeated path
			// adds nothing. Paths containing "_Hair_" get a MeshRenderer and all others a
			// SkinnedMeshRenderer, each with a material built from a null shader. The cast lets
			// both branches of the conditional share the type Renderer.
			if (node.GetComponent<Renderer>() == null)
			{
				(path.Contains("_Hair_") ? node.gameObject.AddComponent<MeshRenderer>() : (Renderer)node.gameObject.AddComponent<SkinnedMeshRenderer>()).sharedMaterial = new Material((Shader)null);
			}
		}
		return avatar;
	}

	/// <summary>
	/// The hub: its cameras and spots outside (up high) and in the Yowie hut (below), its Yowies, the changing room.
	/// </summary>
	static void Hub()
	{
		GameObject hub = new GameObject("Hub");
		// The hub stays inactive until its managers' fields are set, then wakes together.
		hub.SetActive(false);
		HubCameraManager cameras = hub.AddComponent<HubCameraManager>();
		cameras.hutInteriorCamera = Point("HutCamera", hub.transform, 0, 2, -6).gameObject.AddComponent<Camera>();
		// The outside is built around y 20 and the hut interior around y 0, so the free-roam
		// camera looks down from y 26.
		cameras.freeRoamCamera = Point("FreeRoamCamera", hub.transform, 0, 26, -6).gameObject.AddComponent<Camera>();
		cameras.freeRoamCamera.gameObject.AddComponent<SimpleTargetCamBase>();
		cameras.freeRoamCamera.gameObject.tag = "MainCamera";
		cameras.yowieCamera = Point("YowieCamera", hub.transform, 50, 22, -6).gameObject.AddComponent<Camera>();
		cameras.interiorCameraPivot = Point("HutPivot", hub.transform, 0, 0, 0);
		// The view transforms are ordered by room type: hut first, then changing room.
		cameras.cameraTransformsByRoomType = new[] { Point("HutView", hub.transform, 0, 2, -6), Point("ChangingRoomView", hub.transform, 6, 2, -6) };
		cameras.interiorPlayerStartPoint = Point("HutDoor", hub.transform, 0, 0, -4);
		cameras.interiorPlayerHutSpot = Point("HutMiddle", hub.transform, 0, 0, 2);
		cameras.interiorPlayerChangingRoomSpot = Point("ChangingRoomSpot", hub.transform, 6, 0, 0);
		cameras.playerStartPoint = Point("HubStart", hub.transform, 0, 20, 0);
		cameras.gameExitPoints = new[] { Point("FruitFlingerExit", hub.transform, 20, 20, 0) };
		cameras.gameReentryStartPoints = new[] { Point("FruitFlingerReentry", hub.transform, 18, 20, 0) };
		cameras.exteriorHubHideableObjects = new[] { Node("Outside", hub.transform) };
		cameras.interiorHubHidableObjects = new[] { Node("HutInside", hub.transform) };
		cameras.exteriorEnviromentAudioSources = new GameObject[0];
		var yowies = (GameDefines.YOWIE[])System.Enum.GetValues(typeof(GameDefines.YOWIE));
		// One prefab per YOWIE value, each named by its value.
		cameras.yowiePrefabs = System.Array.ConvertAll(yowies, y => PlayerLoop.Prefab(y.ToString()));
		cameras.yowieSelect = Point("YowieSelect", hub.transform, 50, 20, 0);
		cameras.yowieHub = Point("YowieHub", hub.transform, 10, 20, 10);
		// Each Yowie gets a select spot and a hub spot, named by its value. Point uses world
		// coordinates, so the third one (i = 2) sits at (50, 20, 2) and (14, 20, 10).
		for (int i = 0; i < yowies.Length; i++)
		{
			Point(yowies[i] + "_select", cameras.yowieSelect, 48 + i, 20, 2);
			Point(yowies[i] + "_hub", cameras.yowieHub, 10 + i * 2, 20, 10);
		}

		// The box is centred at y 19.5 and 1 thick, so its top lies at y 20, the height of the
		// outdoor spots.
		Point("Ground", hub.transform, 0, 19.5f, 0).gameObject.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		Transform yowieArea = Point("YowieArea", hub.transform, 0, 20, 22);
		yowieArea.gameObject.AddComponent<SphereCollider>().radius = 1.5f;
		InteractiveYowieArea yowieSpot = yowieArea.gameObject.AddComponent<InteractiveYowieArea>();
		yowieSpot.relatedYowie = "NAP";
		yowieSpot.rollOverObject = Node("YowieAreaGlow", yowieArea);
		foreach (string area in new[] { "HutEntryHitArea", "GamesHitArea" })
		{
			// The two hit areas mirror each other at x -8 and x 8. Find fetches by name the child
			// just made, to give it a PlayerHitArea.
			Point(area, hub.transform, area == "GamesHitArea" ? 8 : -8, 20, 12).gameObject.AddComponent<SphereCollider>().radius = 2;
			hub.transform.Find(area).gameObject.AddComponent<PlayerHitArea>();
		}
		HubCrystalManager crystals = hub.AddComponent<HubCrystalManager>();
		crystals.openAreaCrystalSpawnLocations = new[] { Point("CrystalSpot1", hub.transform, 4, 20, 6), Point("CrystalSpot2", hub.transform, -4, 20, 6), Point("CrystalSpot3", hub.transform, 1.5f, 20, 10), Point("CrystalSpot4", hub.transform, -1.5f, 20, 10) };
		crystals.crystalPrefab = PlayerLoop.Prefab("Crystal");
		crystals.crystalPrefab.AddComponent<Crystal>();
		Transform hiddenArea = Point("HollowLog", hub.transform, 6, 20, 2);
		hiddenArea.gameObject.AddComponent<SphereCollider>().radius = 1.5f;
		hiddenArea.gameObject.AddComponent<InteractiveHiddenCrystalArea>();

		ChangingRoomManager room = hub.AddComponent<ChangingRoomManager>();
		// The changing room uses the same transform as the camera manager's changing-room spot.
		room.avatarStandingPosition = cameras.interiorPlayerChangingRoomSpot;
		room.leftWheel = Point("LeftWheel", hub.transform, 4, 1, 1).gameObject.AddComponent<WheelManager>();
		room.rightWheel = Point("RightWheel", hub.transform, 8, 1, 1).gameObject.AddComponent<WheelManager>();
		// Both wheels share one material instance.
		room.leftWheel.colourBlockMaterial = room.rightWheel.colourBlockMaterial = new Material((Shader)null);
		room.leftWheel.colourArray = SkinTones.colours;
		room.rightWheel.colourArray = ClothingColours.tShirtsAndHoodies;
		room.rightQuadMaterials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
		hub.SetActive(true);

		// The avatar models are built after the hub wakes and are handed to the avatar facade.
		YOWAPP_AvatarFacade.Instance.maleBasePrefab = Avatar("Avatar_Boy", YOWAPP_AvatarInfo.SKIN_COLOUR_OBJECTS_B, YOWAPP_AvatarInfo.TOP_OBJECTS_B, YOWAPP_AvatarInfo.HAIR_OBJECTS_B, YOWAPP_AvatarInfo.TROUSER_OBJECTS_B, YOWAPP_AvatarInfo.SHOE_OBJECTS_B);
		YOWAPP_AvatarFacade.Instance.femaleBasePrefab = Avatar("Avatar_Girl", YOWAPP_AvatarInfo.SKIN_COLOUR_OBJECTS_G, YOWAPP_AvatarInfo.TOP_OBJECTS_G, YOWAPP_AvatarInfo.HAIR_OBJECTS_G, YOWAPP_AvatarInfo.TROUSER_OBJECTS_G, YOWAPP_AvatarInfo.SHOE_OBJECTS_G);
	}

	/// <summary>
	/// Root of the last level made by Level; null before the first call.
	/// </summary>
	static GameObject loadedLevel;

	static GameObject Level(string name)
	{
		if (loadedLevel != null)
		{
			// What was made at the scene's root since the level (the scene's objects come in the order they were made) goes with it.
			bool spawned = false;
			// The flag turns on at the old level root and stays on through the |=, so root objects
			// made before it survive. Children are skipped by the parent test and go with their
			// root.
			foreach (Transform t in Object.FindObjectsOfType<Transform>())
			{
				spawned |= t == loadedLevel.transform;
				if (spawned && t.parent == null)
				{
					Object.DestroyImmediate(t.gameObject);
				}
			}
		}
		// The hub's avatar sleeps while a game's level is loaded.
		GameObject avatar = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarInfo().activeInstance;
		// With no active avatar instance, nothing is toggled.
		if (avatar != null)
		{
			// The avatar is active only when the hub is the level being loaded.
			avatar.SetActive(name == LoadingScreen.HUB_SCENE_NAME);
		}
		loadedLevel = new GameObject(name);
		return loadedLevel;
	}

	public static Bootstrap Build()
	{
		// The bootstrap is built inactive so its operations list holds the GUI loader before it
		// wakes.
		GameObject start = new GameObject("Bootstrap");
		start.SetActive(false);
		Bootstrap bootstrap = start.AddComponent<Bootstrap>();
		GUILoader loader = new GameObject("GUILoader").AddComponent<GUILoader>();
		bootstrap.operations.Add(loader);
		start.SetActive(true);
		// The light probes are given a count of 1.
		LightmapSettings.lightProbes = new LightProbes { count = 1 };
		// Loading "Main" adds the DLC facade to the bootstrap's object.
		Application.levels["Main"] = () => start.AddComponent<FennoLio.DLCFacade_YOWAPP>();
		// The hub's objects are in the first scene: loading its level unloads the game's.
		Application.levels[LoadingScreen.HUB_SCENE_NAME] = () => Object.Destroy(Level(LoadingScreen.HUB_SCENE_NAME));
		// Every screen is added here and left inactive until all of them, the three games'
		// included, exist.
		var screens = new List<MonoBehaviour>();

		LoadingScreen loading = Screen<LoadingScreen>("LoadingScreen", loader);
		loading.sceneLoader = Node("SceneLoader", loading.transform).AddComponent<SceneLoader>();
		loading.gameLoader = Node("GameLoader", loading.transform).AddComponent<SceneLoader>();
		// Both scene loaders signal the loading screen's own object; the game loader loads "Main".
		loading.sceneLoader.signalReceiver = loading.gameLoader.signalReceiver = loading.gameObject;
		loading.gameLoader.levelName = "Main";
		Gui("LoadingText", loading, 0, 45, 100, 10, "Loading...");
		screens.Add(loading);

		StaticScreen page = Screen<StaticScreen>("StaticScreen", loader, "MenuBar", "PopupLayer");
		page.StaticTitle = Gui("Title", page, 10, 5, 80, 10);
		page.draggableWindow = Gui("Window", page, 10, 20, 80, 60);
		page.draggableWindow.gameObject.AddComponent<GUIEd_DragArea>();
		// The content scrolls by the drag area on the window that holds it.
		page.scrollableGUIObjectRef = Gui("Content", page.draggableWindow, 0, 0, 100, 100).gameObject.AddComponent<ScrollableGUIObject>();
		page.scrollableGUIObjectRef._dragArea = page.draggableWindow.GetComponent<GUIEd_DragArea>();
		page.StaticContent = Gui("Body", page.scrollableGUIObjectRef, 0, 0, 100, 10);
		// The body's height is 10 pixels while its width stays at 100 percent.
		page.StaticContent.heightunit = MeasurementUnit.Pixels;
		page.StaticButton = Button("Back", page, 10, 85, 20, 10, page, "onBackPressed");
		Button("Up", page, 92, 20, 6, 10, page, "ContentScroll", "Up");
		Button("Down", page, 92, 70, 6, 10, page, "ContentScroll", "Down");
		screens.Add(page);

		ChooseSkinScreen skin = Screen<ChooseSkinScreen>("ChooseSkinScreen", loader);
		// The skin and colour buttons send the same message to their screen, told apart by the
		// string argument.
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
		// Each popup button gets a child Label that fills it.
		foreach (GUIEd_Object button in new[] { popup.left, popup.right, popup.middle })
		{
			Gui("Label", button, 0, 0, 100, 100);
		}
		// The panel and its background start hidden.
		popup.panel.visible = popup.background.visible = false;
		screens.Add(popup);

		GUIYowieLayer yowieLayer = Screen<GUIYowieLayer>("GUIYowieLayer", loader);
		yowieLayer._messageGui = Gui("Message", yowieLayer, 50, 50, 45, 30);
		yowieLayer._messageTextGui = Gui("MessageText", yowieLayer._messageGui, 5, 5, 90, 60);
		yowieLayer._messageButtonGui = Button("MessageButton", yowieLayer._messageGui, 60, 70, 35, 25, yowieLayer, "OnMessageButtonClicked");
		// The message box starts hidden.
		yowieLayer._messageGui.visible = false;
		screens.Add(yowieLayer);

		MenuBar menu = Screen<MenuBar>("MenuBar", loader);
		menu.infoParents = Button("Parents", menu, 2, 2, 12, 6, menu, "onButtonPressed", "Parents");
		menu.infoPartners = Button("Partners", menu, 16, 2, 12, 6, menu, "onButtonPressed", "Partners");
		menu.navHub = Button("NavHub", menu, 86, 2, 12, 6, menu, "onButtonPressed", "Hub");
		// Both icons fill the hub button and overlap, as do the two audio icons below.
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
		// These are the same keyboard inputs that Input makes, added to objects already created by
		// Gui.
		login.usernameInput.gameObject.AddComponent<GUIEd_Input>().keyboardInput = true;
		login.passwordInput.gameObject.AddComponent<GUIEd_Input>().keyboardInput = true;
		login.loginButton = Button("LoginButton", login, 40, 65, 20, 8, login, "onLoginPressed");
		Button("ForgottenButton", login, 10, 80, 30, 8, login, "OnForgottenPressed");
		Button("NewMemberButton", login, 60, 80, 30, 8, login, "onNewMemberPressed");
		login.loadSpinner = Gui("LoginSpinner", login, 45, 45, 10, 10);
		// The popup is itself a button, so a release anywhere on it sends HidePopup; its zdepth is
		// 1.
		login.popupMessage = Button("LoginPopup", login, 20, 30, 60, 30, login, "HidePopup");
		login.popupMessage.zdepth = 1;
		login.popupTitle = Gui("LoginPopupTitle", login.popupMessage, 5, 5, 90, 50);
		screens.Add(login);

		ForgottenDetailsScreen forgotten = Screen<ForgottenDetailsScreen>("ForgottenDetailsScreen", loader, "MenuBar");
		forgotten.requestInput = Gui("EmailInput", forgotten, 30, 30, 40, 8);
		// The valid and invalid marks share one rectangle just right of the email box.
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
		// An x of 101 percent places the marks just past the right edge of the form.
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
		// The confirm screen is flagged modal.
		confirmScreen.modal = true;
		confirm.popupMessage = Gui("ConfirmMessage", confirm, 25, 25, 50, 30);
		// Only the left button is built with an input; it sends OnLogout.
		confirm.buttonLeft = Button("ConfirmLogout", confirm, 25, 60, 20, 10, confirm, "OnLogout");
		confirm.buttonRight = Gui("ConfirmStay", confirm, 55, 60, 20, 10);
		confirm.buttonClose = Gui("ConfirmClose", confirm, 72, 25, 3, 4);
		confirm.spinner = Gui("ConfirmSpinner", confirm, 45, 45, 10, 10);
		screens.Add(confirm);

		EnterDetailsScreen details = Screen<EnterDetailsScreen>("EnterDetailsScreen", loader, "MenuBar", "PopupLayer");
		details.inputForm = Gui("DetailsForm", details, 30, 15, 40, 60);
		details.usernameInput = Gui("NewUsername", details.inputForm, 0, 0, 100, 15);
		details.passwordInput = Gui("NewPassword1", details.inputForm, 0, 20, 100, 15);
		details.emailInput = Gui("ParentEmail", details.inputForm, 0, 40, 100, 15);
		details.confirmInput = Gui("ConfirmEmail", details.inputForm, 0, 60, 100, 15);
		details.emailValid = Gui("EmailOk", details.inputForm, 101, 40, 10, 15);
		details.emailInvalid = Gui("EmailWrong", details.inputForm, 101, 40, 10, 15);
		details.confirmValid = Gui("ConfirmOk", details.inputForm, 101, 60, 10, 15);
		details.confirmInvalid = Gui("ConfirmWrong", details.inputForm, 101, 60, 10, 15);
		details.menuButtons = Gui("DetailsButtons", details, 20, 80, 60, 10);
		Button("DetailsBack", details.menuButtons, 0, 0, 30, 100, details, "onBackPressed");
		Button("NewName", details.menuButtons, 35, 0, 30, 100, details, "onGeneratePressed");
		Button("DetailsSave", details.menuButtons, 70, 0, 30, 100, details, "onSavePressed");
		details.loadSpinner = Gui("DetailsSpinner", details, 45, 45, 10, 10);
		details.popupMessage = Gui("DetailsPopup", details, 25, 30, 50, 30);
		details.popupTitle = Gui("DetailsPopupTitle", details.popupMessage, 5, 5, 90, 90);
		details.inputTextFieldStyle = new GUIStyle();
		screens.Add(details);

		ChooseRangerScreen ranger = Screen<ChooseRangerScreen>("ChooseRangerScreen", loader, "MenuBar");
		// The ranger buttons send "BOY" or "GIRL" as strings.
		Button("Boy", ranger, 20, 40, 25, 30, ranger, "onRangerPressed", "BOY");
		Button("Girl", ranger, 55, 40, 25, 30, ranger, "onRangerPressed", "GIRL");
		screens.Add(ranger);

		IntroScreen intro = Screen<IntroScreen>("IntroScreen", loader, "MenuBar", "PopupLayer");
		GUIEd_Object introLoading = Gui("IntroLoading", intro, 30, 45, 40, 10, "Loading...");
		GUIEd_Object introContent = Gui("IntroContent", intro, 0, 10, 100, 90);
		GUIEd_Object introError = Button("IntroError", intro, 30, 45, 40, 10, intro, "OnExitApp");
		GUIEd_Object introOffline = Button("PlayOffline", intro, 30, 60, 40, 10, intro, "OnOfflinePlayPressed");
		// The four arrays group which objects the intro screen hides or shows while loading, after
		// loading, on error and when offline.
		intro._hiddenWhileLoading = new[] { introContent };
		intro._hiddenAfterLoading = new[] { introLoading };
		intro._shownOnError = new[] { introError };
		intro._shownOnOffLine = new[] { introOffline };
		intro.newsTitle = Gui("NewsTitle", introContent, 5, 5, 50, 10);
		intro.newsText = Gui("NewsText", introContent, 5, 15, 50, 30);
		intro.enterCodeTitle = Gui("EnterCodeTitle", introContent, 60, 5, 35, 8, "Enter your code");
		intro.codeInput = Input("CodeInput", introContent, 60, 15, 35, 8);
		intro.codeHint = Gui("CodeHint", introContent, 60, 24, 35, 8);
		Button("SubmitCode", introContent, 60, 34, 35, 8, intro, "OnSubmitCode");
		Button("Play", introContent, 35, 70, 30, 12, intro, "onPlayPressed");
		intro.popupCode = Gui("CodeInvalid", intro, 25, 30, 50, 30, "That code doesn't work. Try again!");
		Button("CodeInvalidClose", intro.popupCode, 90, 0, 10, 15, intro, "HidePopup");
		intro.popupMessage = Gui("IntroPopup", intro, 25, 30, 50, 30);
		intro.popupTitle = Gui("IntroPopupTitle", intro.popupMessage, 5, 5, 90, 90);
		intro.inputTextFieldStyle = new GUIStyle();
		screens.Add(intro);

		screens.Add(StickerBook(loader));

		NewsScreen news = Screen<NewsScreen>("NewsScreen", loader, "MenuBar");
		news.StaticTitle = Gui("NewsPageTitle", news, 10, 10, 80, 8);
		news.draggableWindow = Gui("NewsWindow", news, 10, 20, 80, 60);
		// The content is 200 percent of the window's height, twice as tall as the window, inside a
		// drag area added to the window.
		news.scrollableGUIObjectRef = Gui("NewsContent", news.draggableWindow, 0, 0, 100, 200).gameObject.AddComponent<ScrollableGUIObject>();
		news.scrollableGUIObjectRef._dragArea = news.draggableWindow.gameObject.AddComponent<GUIEd_DragArea>();
		// The news screen's auto-scroll rate is set to -50.
		news.autoScrollRate = -50;
		news.StaticContent = Gui("NewsBody", news.scrollableGUIObjectRef, 0, 0, 100, 100);
		news.StaticButton = Button("NewsBack", news, 10, 85, 20, 10, news, "onBackPressed");
		Button("NewsUp", news, 92, 20, 6, 10, news, "ContentScroll", "Up");
		Button("NewsDown", news, 92, 70, 6, 10, news, "ContentScroll", "Down");
		screens.Add(news);

		PartnersScreen partners = Screen<PartnersScreen>("PartnersScreen", loader, "MenuBar");
		partners.StaticTitle = Gui("PartnersTitle", partners, 10, 10, 80, 8, "Our partners");
		partners.StaticContent = Gui("PartnersIntro", partners, 10, 18, 80, 5);
		partners.draggableWindow = Gui("PartnersWindow", partners, 10, 25, 80, 55);
		partners.draggableWindow.gameObject.AddComponent<GUIEd_DragArea>();
		GUIEd_Object list = Gui("PartnersList", partners.draggableWindow, 0, 0, 100, 100);
		partners.scrollableGUIObjectRef = list.gameObject.AddComponent<ScrollableGUIObject>();
		partners.scrollableGUIObjectRef._dragArea = partners.draggableWindow.GetComponent<GUIEd_DragArea>();
		partners.contentDisplayAnchor = Gui("PartnersAnchor", list, 0, 0, 100, 100);
		partners.LoadSpinner = Gui("PartnersSpinner", partners, 45, 45, 10, 10);
		partners.StaticButton = Button("PartnersBack", partners, 10, 85, 20, 10, partners, "onBackPressed");
		Button("PartnersUp", partners, 92, 25, 6, 10, partners, "ContentScroll", "Up");
		Button("PartnersDown", partners, 92, 70, 6, 10, partners, "ContentScroll", "Down");
		// Each partner entry is built from this prefab: logo on the left quarter, title, body and
		// link stacked at the right. The height of 120 uses the component's default unit.
		GameObject displayPrefab = PlayerLoop.Prefab("PartnerDisplay");
		GUIEd_Object display = displayPrefab.AddComponent<GUIEd_Object>();
		display.height = 120;
		ContentDisplay content = displayPrefab.AddComponent<ContentDisplay>();
		content.imageURL = Gui("Logo", display, 0, 0, 25, 100);
		content.titleText = Gui("PartnerTitle", display, 30, 0, 70, 30);
		content.bodyText = Gui("PartnerBody", display, 30, 30, 70, 40);
		content.urlText = Gui("PartnerUrl", display, 30, 70, 70, 30);
		partners.contentDisplayPrefab = display;
		partners.elementSpacing = 10;
		screens.Add(partners);

		QuizScreen quiz = Screen<QuizScreen>("QuizScreen", loader, "MenuBar", "PopupLayer");
		quiz.titleTextObject = Gui("QuizTitle", quiz, 10, 10, 80, 8, "Daily quiz");
		quiz.textQuestion = Gui("QuizQuestion", quiz, 10, 20, 80, 10);
		quiz.textAnswer = Gui("QuizAnswer", quiz, 10, 20, 80, 10);
		quiz.textMessage = Gui("QuizMessage", quiz, 10, 20, 80, 10);
		quiz.bodyTextObject = Gui("QuizBody", quiz, 10, 32, 80, 10);
		quiz.bodyTextHalfObject = Gui("QuizBodyHalf", quiz, 10, 32, 40, 10);
		quiz.imageHalfObject = Gui("QuizImage", quiz, 55, 32, 35, 30);
		quiz.imageDownloadingProgressBarBackground = Gui("QuizImageLoading", quiz, 55, 60, 35, 3);
		quiz.imageDownloadingProgressBar = Gui("QuizImageProgress", quiz.imageDownloadingProgressBarBackground, 0, 0, 100, 100);
		quiz.quizLoadSpinner = Gui("QuizSpinner", quiz, 45, 45, 10, 10);
		string[] numbers = { "One", "Two", "Three" };
		quiz.choiceButtons = new GUIEd_Object[3];
		quiz.quizOptions = new QuizScreen.QuizOption[3];
		for (int i = 0; i < 3; i++)
		{
			// The message name comes from the numbers array, so the first choice sends
			// onChoiceOnePressed. The buttons sit 12 percent apart at y 35, 47 and 59.
			GUIEd_Object choice = quiz.choiceButtons[i] = Button("Choice" + (i + 1), quiz, 10, 35 + i * 12, 40, 10, quiz, "onChoice" + numbers[i] + "Pressed");
			Gui("ChoiceButton" + (i + 1) + "Text", choice, 0, 0, 100, 100);
			// Each option's right and wrong marks overlap in the rightmost 10 percent of its
			// button.
			quiz.quizOptions[i] = new QuizScreen.QuizOption { choiceParts = new[] { choice }, choiceValid = Gui("Right" + (i + 1), choice, 90, 0, 10, 100), choiceInvalid = Gui("Wrong" + (i + 1), choice, 90, 0, 10, 100) };
		}
		// Each gradient uses one colour top and bottom, so every state is a flat colour.
		quiz.colorNormal = new QuizScreen.QuizOptionGradient { colorTop = Color.white, colorBottom = Color.white };
		quiz.colorActive = new QuizScreen.QuizOptionGradient { colorTop = Color.yellow, colorBottom = Color.yellow };
		quiz.colorInactive = new QuizScreen.QuizOptionGradient { colorTop = Color.clear, colorBottom = Color.clear };
		quiz.colorValid = new QuizScreen.QuizOptionGradient { colorTop = Color.green, colorBottom = Color.green };
		quiz.colorInvalid = new QuizScreen.QuizOptionGradient { colorTop = Color.red, colorBottom = Color.red };
		quiz.okButton = Button("QuizOk", quiz, 40, 80, 20, 10, quiz, "onOkPressed");
		Gui("OkButtonText", quiz.okButton, 0, 0, 100, 100);
		quiz.popupMessage = Gui("QuizPopup", quiz, 25, 30, 50, 30);
		quiz.popupTitle = Gui("QuizPopupTitle", quiz.popupMessage, 5, 5, 90, 90);
		screens.Add(quiz);

		QuizResultsScreen results = Screen<QuizResultsScreen>("QuizResultsScreen", loader, "MenuBar");
		results.textMessage = Gui("ResultsMessage", results, 10, 20, 80, 10);
		results.textResult = Gui("ResultsScore", results, 10, 35, 80, 10);
		results.textReward = Gui("ResultsReward", results, 10, 50, 80, 10);
		results.buttonOk = Button("ResultsOk", results, 40, 80, 20, 10, results, "onOkPressed");
		screens.Add(results);

		ChooseYowieScreen chooseYowie = Screen<ChooseYowieScreen>("ChooseYowieScreen", loader, "MenuBar");
		chooseYowie.screenTitle = Gui("ChooseYowieTitle", chooseYowie, 10, 5, 80, 8, "Choose your Yowie");
		chooseYowie.yowieButtons = Gui("YowieButtons", chooseYowie, 5, 80, 90, 15);
		var names = (GameDefines.YOWIE[])System.Enum.GetValues(typeof(GameDefines.YOWIE));
		for (int i = 0; i < names.Length; i++)
		{
			// Buttons step 16 percent with 15 percent width, one per YOWIE value; the fourth (i =
			// 3) sits at x 48. Each sends its value's name.
			Button("Yowie_" + names[i], chooseYowie.yowieButtons, i * 16, 0, 15, 100, chooseYowie, "onYowiePressed", names[i].ToString());
		}
		chooseYowie.popupMessage = Gui("YowiePopup", chooseYowie, 55, 15, 40, 50);
		chooseYowie.popupTitle = Gui("YowieName", chooseYowie.popupMessage, 5, 5, 90, 15);
		chooseYowie.popupTribe = Gui("YowieTribe", chooseYowie.popupMessage, 5, 20, 90, 15);
		chooseYowie.popupText = Gui("YowieText", chooseYowie.popupMessage, 5, 40, 90, 40);
		chooseYowie.saveButton = Button("YowieSave", chooseYowie, 70, 68, 20, 8, chooseYowie, "onSavePressed");
		chooseYowie._skipButtonLeft = Button("YowieSkipLeft", chooseYowie, 5, 68, 20, 8, chooseYowie, "HidePopup");
		chooseYowie._skipButtonCenter = Button("YowieSkipCenter", chooseYowie, 40, 68, 20, 8, chooseYowie, "HidePopup");
		screens.Add(chooseYowie);

		AvatarScreen avatarScreen = Screen<AvatarScreen>("AvatarScreen", loader, "MenuBar");
		string[] controls = { "onHeadBackPressed", "onHeadNextPressed", "onTopBackPressed", "onTopNextPressed", "onLegsBackPressed", "onLegsNextPressed", "onBoyPressed", "onGirlPressed" };
		for (int i = 0; i < controls.Length; i++)
		{
			// Substring drops the leading "on" and the trailing "Pressed" (2 + 7 = 9 characters),
			// so "onHeadBackPressed" is named "HeadBack". Even indexes sit at x 30 and odd ones at
			// x 60, in rows 15 percent apart; for example, i = 5 lands at (60, 40).
			Button(controls[i].Substring(2, controls[i].Length - 9), avatarScreen, i % 2 == 0 ? 30 : 60, 10 + i / 2 * 15, 10, 10, avatarScreen, controls[i]);
		}
		foreach (string wheel in new[] { "Left", "Right" })
		{
			GUIEd_Object area = Gui(wheel + "Wheel", avatarScreen, wheel == "Left" ? 5 : 80, 20, 15, 50);
			// The wheel areas use press signals rather than release, sending
			// "onLeftWheelUpPressed" or "onRightWheelUpPressed" with no argument set.
			area.gameObject.AddComponent<GUIEd_Input>().onPressSignals.receivers.Add(new ReceiverItem { receiver = avatarScreen.gameObject, action = "on" + wheel + "WheelUpPressed" });
		}
		avatarScreen.hutButton = Button("AvatarHut", avatarScreen, 5, 85, 15, 10, avatarScreen, "onBackPressed");
		avatarScreen.nextButton = Button("AvatarNext", avatarScreen, 80, 85, 15, 10, avatarScreen, "onNextPressed");
		screens.Add(avatarScreen);

		WelcomeRangerScreen welcome = Screen<WelcomeRangerScreen>("WelcomeRangerScreen", loader, "MenuBar");
		welcome.badges = new GUIEd_Object[14];
		for (int i = 0; i < welcome.badges.Length; i++)
		{
			// All 14 badges share one rectangle.
			welcome.badges[i] = Gui("WelcomeBadge" + i, welcome, 5, 5, 10, 10);
		}
		welcome.titleText = Gui("WelcomeTitle", welcome, 20, 5, 60, 8);
		welcome.rangerNameText = Gui("WelcomeName", welcome, 20, 15, 60, 8);
		welcome.rangerLevelText = Gui("WelcomeRank", welcome, 20, 24, 60, 8);
		welcome.rangerYowieText = Gui("WelcomeYowie", welcome, 20, 33, 60, 8);
		welcome.levelText = Gui("WelcomeLevel", welcome, 20, 42, 60, 8);
		welcome.levelBar = Gui("WelcomeXPBar", welcome, 20, 51, 60, 4);
		welcome.progressStickers = Gui("WelcomeStickers", welcome, 20, 60, 18, 8);
		welcome.progressCrystals = Gui("WelcomeCrystals", welcome, 41, 60, 18, 8);
		welcome.progressQuestions = Gui("WelcomeQuestions", welcome, 62, 60, 18, 8);
		// The play text is a child of the play button, and the button itself is not stored.
		welcome.buttonText = Gui("WelcomePlayText", Button("WelcomePlay", welcome, 40, 80, 20, 10, welcome, "onPlayPressed"), 0, 0, 100, 100);
		screens.Add(welcome);

		HubHUD hud = Screen<HubHUD>("HubHUD", loader, "ExteriorPlayerControlsLayer", "MenuBar");
		Button("Pause", hud, 2, 90, 8, 8, hud, "onPausePressed");
		hud.popUp = Gui("HubPopup", hud, 25, 25, 50, 50);
		hud.popUpTitleText = Gui("HubPopupTitle", hud.popUp, 5, 5, 90, 15);
		hud.popUpBodyText = Gui("HubPopupBody", hud.popUp, 5, 25, 90, 40);
		hud.popUpChoice1Button = Button("HubMenu", hud.popUp, 5, 75, 40, 20, hud, "onChoiceOnePressed");
		hud.popUpChoice1Text = Gui("HubMenuText", hud.popUpChoice1Button, 0, 0, 100, 100);
		hud.popUpChoice2Button = Button("HubContinue", hud.popUp, 55, 75, 40, 20, hud, "onChoiceTwoPressed");
		hud.popUpChoice2Text = Gui("HubContinueText", hud.popUpChoice2Button, 0, 0, 100, 100);
		screens.Add(hud);

		ExteriorPlayerControlsLayer walkLayer = Screen<ExteriorPlayerControlsLayer>("ExteriorPlayerControlsLayer", loader);
		// The walk button spans the full width from 10 to 90 percent down.
		walkLayer._fullScreenButton = Button("Walk", walkLayer, 0, 10, 100, 80, walkLayer, "onScreenClicked");
		screens.Add(walkLayer);

		HutScreen hut = Screen<HutScreen>("HutScreen", loader, "MenuBar");
		// The five hut buttons step 19 percent across and send their destination as a string.
		hut.quizButton = Button("HutQuiz", hut, 5, 30, 18, 30, hut, "onButtonPressed", "Quiz");
		hut.gamesButton = Button("HutGames", hut, 24, 30, 18, 30, hut, "onButtonPressed", "GamesMenu");
		hut.stickerButton = Button("HutStickers", hut, 43, 30, 18, 30, hut, "onButtonPressed", "Stickerbook");
		hut.avatarButton = Button("HutAvatar", hut, 62, 30, 18, 30, hut, "onButtonPressed", "AvatarBuilder");
		hut.exitButton = Button("HutExit", hut, 81, 30, 18, 30, hut, "onButtonPressed", "Exit");
		screens.Add(hut);

		GamesMenuScreen games = Screen<GamesMenuScreen>("GamesMenuScreen", loader, "MenuBar");
		string[] gameNames = { "SnappySnacks", "SelrorelRacer", "FruitFlinger" };
		games.gameButtons = new GUIEd_Object[gameNames.Length];
		// The notice array is one shorter than the game list. Only games after the first get a
		// notice, stored at i - 1 over their button; the buttons themselves sit at x 5, 36 and 67.
		games.comingSoonNotice = new GUIEd_Object[gameNames.Length - 1];
		for (int i = 0; i < gameNames.Length; i++)
		{
			games.gameButtons[i] = Button("Game_" + gameNames[i], games, 5 + i * 31, 30, 28, 40, games, "onGamePressed", gameNames[i]);
			if (i > 0)
			{
				games.comingSoonNotice[i - 1] = Gui("ComingSoon_" + gameNames[i], games, 5 + i * 31, 30, 28, 40, "Coming soon");
			}
		}
		games.closeButton = Button("GamesClose", games, 85, 10, 10, 8, games, "onClosePressed");
		screens.Add(games);

		GameObject overEffects = new GameObject("InteriorOverEffects");
		// The glow objects' manager is built inactive so its fields are set before it wakes.
		overEffects.SetActive(false);
		InteriorOverEffectsManager effects = overEffects.AddComponent<InteriorOverEffectsManager>();
		effects.quizOverObject = Node("QuizGlow", overEffects.transform);
		effects.gamesOverObject = Node("GamesGlow", overEffects.transform);
		effects.stickersOverObject = Node("StickersGlow", overEffects.transform);
		effects.avatarOverObject = Node("AvatarGlow", overEffects.transform);
		effects.exitOverObject = Node("ExitGlow", overEffects.transform);
		// Enumerating the transform visits the five glow children. Each gets a MeshRenderer that
		// starts disabled.
		foreach (Transform glow in overEffects.transform)
		{
			glow.gameObject.AddComponent<MeshRenderer>().enabled = false;
		}
		overEffects.SetActive(true);

		LevelUpScreen levelUp = Screen<LevelUpScreen>("LevelUpScreen", loader, "MenuBar");
		levelUp.badges = new GUIEd_Object[14];
		for (int i = 0; i < levelUp.badges.Length; i++)
		{
			levelUp.badges[i] = Gui("Badge" + i, levelUp, 5, 5, 10, 10);
		}
		levelUp.rangerNameText = Gui("LevelUpName", levelUp, 20, 5, 40, 8);
		levelUp.rangerLevelText = Gui("LevelUpLevel", levelUp, 20, 14, 40, 8);
		levelUp.rangerYowieText = Gui("LevelUpYowie", levelUp, 20, 23, 40, 8);
		// The progress panel and the reward panel share one rectangle.
		levelUp.progressInfo = Gui("ProgressInfo", levelUp, 10, 35, 80, 40);
		levelUp.progressStickers = Gui("ProgressStickers", levelUp.progressInfo, 0, 0, 30, 100);
		levelUp.progressCrystals = Gui("ProgressCrystals", levelUp.progressInfo, 35, 0, 30, 100);
		levelUp.progressQuestions = Gui("ProgressQuestions", levelUp.progressInfo, 70, 0, 30, 100);
		levelUp.animalInfo = Gui("RewardInfo", levelUp, 10, 35, 80, 40);
		levelUp.animalInfoImage = Gui("RewardImage", levelUp.animalInfo, 0, 0, 30, 100);
		levelUp.animalInfoName = Gui("RewardName", levelUp.animalInfo, 35, 0, 60, 20);
		levelUp.animalInfoEats = Gui("RewardEats", levelUp.animalInfo, 35, 20, 60, 20);
		levelUp.animalInfoConservation = Gui("RewardThreat", levelUp.animalInfo, 35, 40, 60, 20);
		levelUp.animalInfoFound = Gui("RewardFound", levelUp.animalInfo, 35, 60, 60, 20);
		levelUp.animalInfoBannerColor = Gui("RewardBanner", levelUp.animalInfo, 0, 90, 100, 10);
		levelUp.animalInfoEndangered = Gui("RewardRisk", levelUp.animalInfo, 35, 80, 60, 20);
		Button("LevelUpPlay", levelUp, 40, 80, 20, 10, levelUp, "onPlayPressed");
		screens.Add(levelUp);
		DevMenu dev = Screen<DevMenu>("DevMenu", loader);
		dev.frames = new[] { Gui("DevFrame1", dev, 5, 10, 30, 80), Gui("DevFrame2", dev, 35, 10, 30, 80), Gui("DevFrame3", dev, 65, 10, 30, 80) };
		GameObject devButton = PlayerLoop.Prefab("DevButton");
		// The dev button prefab's object uses percent units: full width and 12 percent tall.
		dev.devButtonPrefab = devButton.AddComponent<GUIEd_Object>();
		dev.devButtonPrefab.xoffsetunit = dev.devButtonPrefab.yoffsetunit = dev.devButtonPrefab.widthunit = dev.devButtonPrefab.heightunit = MeasurementUnit.Percent;
		dev.devButtonPrefab.width = 100;
		dev.devButtonPrefab.height = 12;
		// The release signals get one receiver item with no receiver or action set here.
		devButton.AddComponent<GUIEd_Input>().onReleaseSignals.receivers.Add(new ReceiverItem());
		Gui("Text", dev.devButtonPrefab, 0, 0, 100, 100);
		screens.Add(dev);

		// The games' screens join the same list, so they wake with all the others.
		FruitFlingerScreens(loader, screens);
		SelrorelRacerScreens(loader, screens);
		SnappySnacksScreens(loader, screens);

		// All screens wake here, each with its fields already set.
		foreach (MonoBehaviour screen in screens)
		{
			screen.gameObject.SetActive(true);
		}
		new GameObject("Tutorial").AddComponent<Tutorial>();
		// The hub is built after the screens and the tutorial object.
		Hub();
		GameObject yowie = new GameObject("GUIYowie");
		// The GUI Yowie holder is built inactive so its prefab list is filled before it wakes.
		yowie.SetActive(false);
		var yowies = (GameDefines.YOWIE[])System.Enum.GetValues(typeof(GameDefines.YOWIE));
		// One entry per YOWIE value, with the prefab named by that value and a scale of 1.
		yowie.AddComponent<GUIYowie>()._yowiePrefabs = System.Array.ConvertAll(yowies, y => new GUIYowie.YowiePrefabPair { _name = y, _prefab = PlayerLoop.Prefab(y.ToString()), _scale = 1f });
		yowie.SetActive(true);
		return bootstrap;
	}
}
