/*
 * Coordinates scene loading through static fields that live beyond any one instance. levelName,
 * nextFlow and assetBundle come either from the "loadingScreenArgs" object in the link data or
 * from the static helpers, which then follow the global "LoadingScreen" link. The first activation
 * of an instance starts menu audio and requests an internet check whose callback starts
 * gameLoader. Later activations, or a missing handler, pass the level to sceneLoader and stop
 * audio. OnSignal then follows nextFlow and clears it.
 */
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// Defines behaviours for the Loading screen.
/// </summary>
public class LoadingScreen : ScreenBase
{
    /// <summary>
    /// Static, so values set by OnInternetConnectionLost or NavigateToHub before this screen
    /// activates are still there when Initialise and OnSignal read them.
    /// </summary>
    public static string levelName = String.Empty;
    public static string nextFlow = String.Empty;

	/// <summary>
	/// This name and HUB_HUD_SCREEN_NAME are the two nextFlow values OnSignal follows as global
	/// links rather than local ones.
	/// </summary>
	public const String ON_CONNECTION_LOST_SCREEN_NAME = "IntroScreen";
	public const String MAIN_SCENE 			= "Main";
	public const String LOADING_SCENE 		= "Loading";
	public const string HUB_SCENE_NAME 		= "Combined_Hub_Scenes";
	public const string HUB_HUD_SCREEN_NAME = "Hub";

    /// <summary>
    /// Assigned in OnInternetCheckFinished and Initialise, not in Awake, so it stays null until the
    /// first activation finishes that step.
    /// </summary>
    public static LoadingScreen Instance;
    public static bool assetBundle;

    #region --- PUBLIC VARIABLES ---
    public SceneLoader sceneLoader;
    public SceneLoader gameLoader;
    #endregion

    #region --- UNITY METHODS ---
    // ===========================================================
    // UNITY METHODS
    // ===========================================================

    void Awake()
    {
        screen.onScreenActivated = OnScreenActivated;
    }
    #endregion

    #region --- CALLBACKS ---
    // ===========================================================
    // CALLBACKS
    // ===========================================================

    void OnScreenActivated(JsonData locationData, String link, JsonData linkData)
    {
        Debug.Log("Loading Screen Activated");

        // Each argument is applied only when present with the expected JSON type; missing or
        // mistyped keys keep the previous static values.
        if (linkData != null)
        {
            JsonData loadingScreenArgs = linkData.TryGet("loadingScreenArgs");

            if (loadingScreenArgs != null && loadingScreenArgs.IsObject)
            {
                JsonData assetBundleVal = loadingScreenArgs.TryGet("assetBundle");

                if (assetBundleVal != null && assetBundleVal.IsBoolean)
                {
                    assetBundle = (bool)assetBundleVal;
                }

                JsonData name = loadingScreenArgs.TryGet("levelName");
                if (name != null && name.IsString)
                {
                    levelName = (string)name;
                }

                JsonData next = loadingScreenArgs.TryGet("nextFlow");
                if (next != null && next.IsString)
                {
                    nextFlow = (string)next;
                }

            }

        }

		// _hasCheckedInternet is per instance and becomes true on either path, so only the first
		// activation of this instance plays audio and checks the connection.
		if ( ! _hasCheckedInternet )
		{
			playNewAmbientTrack(GENERIC_AMBIENT_TRACK_NAME);
			AudioFacade.Instance.StartMusic(MAIN_MENU_MUSIC, 1, false);

			if ( ExternalMessageHandler.Instance != null )
			{
				ExternalMessageHandler.Instance.RequestInternetConnection(OnInternetCheckFinished);
			}
			else
			{
				Initialise();
			}
		}
		else
		{
			Initialise();
		}

    }

	/// <summary>
	/// This path starts gameLoader rather than sceneLoader, so levelName and assetBundle are not
	/// handed over here.
	/// </summary>
	void OnInternetCheckFinished( bool hasInternet )
	{
		_hasCheckedInternet = true;

		Instance = this;

		if (gameLoader == null)
		{
			Debug.LogError("GameLoader not defined!");
			return;
		}
		
		gameLoader.AttemptLoadLevel();
	}
	
	void Initialise()
	{
		_hasCheckedInternet = true;

		Instance = this;
        Debug.Log("[DEBUG] init " + levelName);
		// Nothing loads when levelName is empty, and audio is stopped only when a load actually
		// starts.
		if (sceneLoader != null && !String.IsNullOrEmpty(levelName))
		{
			sceneLoader.levelName = levelName;
			sceneLoader.assetbundle = assetBundle;
			sceneLoader.AttemptLoadLevel();

            AudioFacade.Instance.StopAllSfx();
            AudioFacade.Instance.StopMusic();
		}

	}

	/// <summary>
	/// Hub and connection-lost targets are followed as global links and others as local ones.
	/// Clearing nextFlow and sceneLoader.levelName afterwards makes a repeated signal return early;
	/// sceneLoader must be assigned by the time this runs.
	/// </summary>
	void OnSignal()
    {
        Debug.Log("[DEBUG] OnSignal " + nextFlow);
        if (String.IsNullOrEmpty(nextFlow)) { return; }
        if (Facades<FlowFacade>.Instance == null)
        {
            Debug.LogWarning("Flow Facade does not exist!");
            return;
        }

		if ( nextFlow == HUB_HUD_SCREEN_NAME || nextFlow == ON_CONNECTION_LOST_SCREEN_NAME )
		{
			Facades<FlowFacade>.Instance.FollowGlobalLink( nextFlow );
		}
		else
		{
        	Facades<FlowFacade>.Instance.FollowLink(nextFlow);
		}

        sceneLoader.levelName = String.Empty;
        nextFlow = String.Empty;
		
    }


	private bool _hasCheckedInternet = false;


	/// <summary>
	/// Stops all audio and resets music speed. Inside the hub scene it jumps straight to the intro
	/// screen. Elsewhere it queues a non-bundle load of the hub scene with the intro screen as
	/// nextFlow, then shows the loading screen.
	/// </summary>
	public static void OnInternetConnectionLost()
	{
		AudioFacade.Instance.StopAllSfx();
		AudioFacade.Instance.StopMusic();
		AudioFacade.Instance.musicSpeed = 1.0f;

		if ( Application.loadedLevelName == HUB_SCENE_NAME )
		{
			if (Facades<FlowFacade>.Instance != null)
			{
				Facades<FlowFacade>.Instance.FollowGlobalLink( ON_CONNECTION_LOST_SCREEN_NAME );
			}
		}
		else
		{
			assetBundle = false;

			levelName = HUB_SCENE_NAME;
			nextFlow = ON_CONNECTION_LOST_SCREEN_NAME;

			if (Facades<FlowFacade>.Instance != null)
			{
				Facades<FlowFacade>.Instance.FollowGlobalLink( "LoadingScreen" );
			}
		}
	}

	// Navigates back to the GUI Hubs
	public static void NavigateToHub()
	{
		// Same routing as OnInternetConnectionLost, but it targets the hub screen and leaves audio
		// playing.
		if (Application.loadedLevelName == HUB_SCENE_NAME)
		{
			if (Facades<FlowFacade>.Instance != null)
			{
				// go back to GUI scene
				Facades<FlowFacade>.Instance.FollowGlobalLink( HUB_HUD_SCREEN_NAME );
			}
		}
		else
		{
			assetBundle = false;
			
			levelName = HUB_SCENE_NAME;
			nextFlow = HUB_HUD_SCREEN_NAME;
			
			Facades<FlowFacade>.Instance.FollowGlobalLink( "LoadingScreen" );
		}

	}
    #endregion
}
