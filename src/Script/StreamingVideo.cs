/*
 * Plays a video on mobile by downloading it through the DLC facade and handing the local file to
 * Unity's full-screen movie player, and can also ask a web page to show the video through an
 * external call. A single instance persists across scenes. Callers set a movie with SetMovieName,
 * which stores the URL, the ready and completion callbacks and whether to play. SetVisiblity(true)
 * makes Update fire the ready callback once, and a pending play starts the download. Completion is
 * detected by a one-second delay after playback starts and is reported through onMovieComplete
 * with a reason. StreamingAudio has no members.
 */
using System;
using UnityEngine;
using LitJson;
using System.Collections.Generic;

//
// Streaming Class
//
public class StreamingAudio : MonoBehaviour
{
}



//
// Streaming Class
//
public class StreamingVideo : MonoBehaviour
{
    /// <summary>
    /// getVideoURLs appends the asset bundle suffix to any configured URL that ends in none of
    /// these three suffixes.
    /// </summary>
    const string ASSET_BUNDLE_SUFFIX = ".unity3d";
    const string OGV_SUFFIX = ".ogv";
    const string MP4_SUFFIX = ".mp4";
    const string VIDEO_URL_JSON_KEY = "config";
    /// <summary>
    /// getVideoURLs reads the config JSON's videoURLs node as an array of entries that have KEY and
    /// VALUE fields.
    /// </summary>
    const string VIDEO_URL_SUB_NODE_KEY = "videoURLs";
    // Expected Variables and Structures

    public enum MovieStopReason
    {
        /// <summary>
        /// Passed to onMovieComplete: Error when the download fails, Finished after the playback
        /// delay, and BuildOnly when Update reaches the ready step in the editor.
        /// </summary>
        Error,
        Finished,
        Cancelled,
        BuildOnly
    };

    public StreamingAudio streamingAudio = null;

    const float movieBufferDelay = 0.5f;

    string movieName = string.Empty;
    string timeText = string.Empty;
    Action<StreamingVideo> onMovieReady;

    GUIEd_Object _container = null;
    Dictionary<string, string> videoURLs = null;

    // Local Variables
    Action<MovieStopReason> onMovieComplete;

    // Currently playing the movie
    WWW www;

    /// <summary>
    /// Set when the downloaded file is handed to the player; Update measures the one-second
    /// completion delay from it.
    /// </summary>
    float startTime = 0f;    // before playback has started (used for pausing on minimising)
    float playTime = 0f;    // how long this period of playback has lasted
    float playProgress = 0f;   // how far through the movie we are on etc
    float playDuration = 0f;   // how long in total the movie lasts for
    float bufferWaitTime = 0f;

    string url;

    /// <summary>
    /// Update reaches the ready and play steps only while both hasMovie and isVisible are true.
    /// </summary>
    bool hasMovie = false;
    bool isReadyToPlay = false;
    /// <summary>
    /// Update clears this when it calls PlayMovieMobile, so each request starts one download.
    /// </summary>
    bool isWaitingToPlay = false;
    /// <summary>
    /// While set, Update returns at once, so the ready, play and completion checks all wait until a
    /// download callback clears it.
    /// </summary>
    bool isWaitingForDownload = false;
    bool doPlayAudioNextFrame = false;
    bool wasPlaying = false;
    bool isVisible = false;
    /// <summary>
    /// Set once playback is handed off; Update then completes the movie as Finished after the
    /// delay.
    /// </summary>
    bool isWaitingToFinish = false;

    // For when deploying to web:
    bool _isWantHideFullScreen = false;

    bool _showControls = false;
    FullScreenMovieControlMode _fsMode;

    public static StreamingVideo Instance = null;
    public bool visible { get { return isVisible; } }
    public bool isPlaying { get { return wasPlaying; } }

    /// <summary>
    /// Keeps the first instance across scene loads and destroys the GameObject of any later one, so
    /// Instance stays the first.
    /// </summary>
    void Awake()
    {
        if ( Instance != null )
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        Instance = this;
    }

    public String GetStreamingVideoPath(String video, Boolean isAssetBundle = true)
    {
        // Appends the MP4 suffix whatever isAssetBundle is; "intro" becomes "intro.mp4".
        String result = video + MP4_SUFFIX;
        return result;
    }

    /// <summary>
    /// Rebuilds videoURLs from the config JSON, leaving it empty rather than null when the config
    /// or its videoURLs node is missing.
    /// </summary>
    void getVideoURLs()
    {
        JsonData urlData = JsonLoader.data(VIDEO_URL_JSON_KEY);
        videoURLs = new Dictionary<string, string>();
        if( urlData == null )
        {
            Debug.Log("StreamingVideo: Video URL JSON file not found!");
            return;
        }
        urlData = urlData.TryGet(VIDEO_URL_SUB_NODE_KEY);
        if (urlData == null)
        {
            Debug.Log("StreamingVideo: 'videoURLs' node not found in config JSON!");
            return;
        }
        // Forces the node to be treated as an array before it is indexed by position.
        urlData.SetJsonType(JsonType.Array);
        int count = urlData.Count;
        JsonData movieData = null;
        for (int c=0; c<count; c++ )
        {
            movieData = urlData[c];
            string movieKey = movieData["KEY"].ToString();
            string url = movieData["VALUE"].ToString();

            // [ROOT_PATH] becomes the data path's StreamingAssets folder in a web player, and
            // otherwise a file URL to the streaming assets path.
            url = url.Replace("[ROOT_PATH]", 
                Application.isWebPlayer ? (Application.dataPath + "/StreamingAssets/") :
                "file:///" + Application.streamingAssetsPath);

            // If the file is not suffixed with the correct asset bundle extension, add it:
            if (!url.EndsWith(StreamingVideo.ASSET_BUNDLE_SUFFIX) &&
               !url.EndsWith(StreamingVideo.OGV_SUFFIX)
               && !url.EndsWith(StreamingVideo.MP4_SUFFIX))
            {
                url += StreamingVideo.ASSET_BUNDLE_SUFFIX;
            }

            // Dictionary.Add throws on a repeated KEY, which stops the remaining entries from
            // loading.
            videoURLs.Add(movieKey, url);
        }
    }

    public void SetMovieName(string movie, Action<StreamingVideo> onMovieReady, Action<StreamingVideo.MovieStopReason> onMovieComplete = null)
    {
        // Plays once ready, with the URL derived from the movie name.
        SetMovieName(movie, true, onMovieReady, onMovieComplete);
    }
    /// <summary>
    /// Uses the given URL as is and queues playback; unlike the other overloads it leaves
    /// isWaitingForDownload unchanged.
    /// </summary>
    public void SetMovieName(string movie, string url, Action<StreamingVideo> onMovieReady, Action<StreamingVideo.MovieStopReason> onMovieComplete = null)
    {
        movieName = movie;
        this.url = url;
        this.onMovieComplete = onMovieComplete;
        this.onMovieReady = onMovieReady;
        this.isWaitingToPlay = true;
        this.isWaitingToFinish = false;
        hasMovie = true;
    }

    /// <summary>
    /// doPlayOnComplete decides whether Update starts the download; with false the movie is set and
    /// Update only fires the ready callback. A pending download wait is cleared.
    /// </summary>
    public void SetMovieName(string movie, bool doPlayOnComplete, Action<StreamingVideo> onMovieReady, Action<StreamingVideo.MovieStopReason> onMovieComplete )
    {
        movieName = movie;
        url = GetStreamingVideoPath(movie, true);
        this.onMovieComplete = onMovieComplete;
        this.onMovieReady = onMovieReady;
        this.isWaitingToPlay = doPlayOnComplete;
        this.isWaitingForDownload = false;
        this.isWaitingToFinish = false;
        hasMovie = true;
	}

    /// <summary>
    /// Clears the movie and callbacks, resets any container to a transparent white texture at unit
    /// scale, and disposes the WWW, unloading its asset bundle first if one has loaded.
    /// </summary>
    public void RemoveMovie()
    {
        hasMovie = false;
        this.url = null;
        this.onMovieComplete = null;
        this.onMovieReady = null;
        this.isWaitingToPlay = false;
        if (this._container != null)
        {
            ScreenBase.changeGUIObjectTexture(_container, "white");
            ScreenBase.setColourOnGUIObject(_container, new Color(1.0f, 1.0f, 1.0f, 0.0f));
            _container.transform.localScale =  new Vector3( 1.0f, 1.0f, 1.0f );
            _container = null;
        }
        if ( www != null && www.isDone && www.assetBundle != null)
        {
            www.assetBundle.Unload(true);
        }
        if (www != null)
        {
            www.Dispose();
        }
        www = null;
    }

    /// <summary>
    /// Showing arms the one-time ready callback for the next Update. Either way it clears the
    /// playing and finishing states, so hiding during the completion wait means Finished is never
    /// reported.
    /// </summary>
    public void SetVisiblity(bool show)
    {
        if (show)
        {
            isReadyToPlay = true;
        }
        wasPlaying = false;
        isVisible = show;
        isWaitingToFinish = false;
    }

    /// <summary>
    /// Stores the container and full-screen control mode; outside the editor it queues playback,
    /// while in the editor it only logs.
    /// </summary>
    public void PlayMovie(float volume = 1.0f, GUIEd_Object container = null, FullScreenMovieControlMode fsMode = FullScreenMovieControlMode.CancelOnInput)
    {
        this._container = container;

        // Check the editor or if we're on a mobile device to play:
        if (Application.isEditor)
        {
            Debug.LogWarning("Cannot play movies whilst on mobile platform in the editor, only in the build");
        }
        else
        {
            isWaitingToPlay = true;
        }        
        _fsMode = fsMode;
    }

    void PlayMovieJavascript()
    {
        // Defaults to 640x360 unless the config's videoDisplay node supplies both width and
        // height; the page receives height divided by width, 0.5625 for the defaults.
        float w = 640;
        float h = 360;
        JsonData urlData = JsonLoader.data(VIDEO_URL_JSON_KEY);
        if (urlData != null)
        {
            urlData = urlData.TryGet("videoDisplay");
            if (urlData != null)
            {
                JsonData width = urlData.TryGet("width");
                JsonData height = urlData.TryGet("height");

                if (width != null && height != null)
                {
                    w = (int)width;
                    h = (int)height;
                }
            }
        }

        bool isFullscreen = false;
        // When the game is full screen, this flags a request to leave it, which Update acts on,
        // and the page is told full screen is on.
        if (_isWantHideFullScreen)
        {
            isFullscreen = true;
        }
        else if (Facades<GUILayoutFacade>.Instance != null)
        {
            isFullscreen = Facades<GUILayoutFacade>.Instance.isFullScreen;
            if (isFullscreen)
            {
                _isWantHideFullScreen = true;
            }
        }

        Debug.Log("ExternalMessageHandler.ExternalCall(\"ShowVideo\": "+url+", "+w/h+", "+_showControls+", "+isFullscreen.ToString()+")");

        ExternalMessageHandler.ExternalCall("ShowVideo", url, h / w, _showControls, isFullscreen.ToString());
    }

    /// <summary>
    /// Called when the page reports the video ended; Update then finishes after the delay, measured
    /// from startTime, which is not reset here.
    /// </summary>
    public void OnJavascriptVideoComplete()
    {
        isWaitingToFinish = true;
        CheckRestoreFullScreen();
    }

    public void setLooping(bool doLoop)
    {
    }

    /// <summary>
    /// Clearing the request stops Update from toggling full screen off.
    /// </summary>
    void CheckRestoreFullScreen()
    {
        if (_isWantHideFullScreen)
        {
            _isWantHideFullScreen = false;
        }
    }

    /// <summary>
    /// Play a movie on a mobile device.
    /// </summary>
    void PlayMovieMobile()
    {
        Debug.Log("PlayMovie: mobile [" + url + "]");
        // Freezes Update until one of the download callbacks runs.
        isWaitingForDownload = true;

        // On success the local file goes to the full-screen player and the completion timer
        // starts; on failure the movie completes with Error. Both callbacks clear
        // isWaitingForDownload first, even when the request is null.
        DLCFacade.Instance.downloadAsset(
            url,
            AssetType.VIDEO,
            (DownloadRequest download) =>
            {
                // Asset download success:
                this.isWaitingForDownload = false;
                // A null request returns without playing or completing, so the movie stays set and
                // no completion is reported.
                if (download == null)
                {
                    Debug.LogWarning("Download success, but download request is null");
                    return;
                }

                GUIDebugManager.Instance.AddElement(0, "Download request success: " + download.localFilePath, 60.0f);
                Debug.Log("Download request success: " + download.localFilePath);

                string path = download.localFilePath;
                Debug.Log("Requesting to play video [" + path + "]");
                GUIDebugManager.Instance.AddElement(1, "Requesting to play video [" + path + "]", 60.0f);
                this.startTime = Time.realtimeSinceStartup;
                this.isWaitingToFinish = true;

                // Plays on a black background, fitted to aspect, using the control mode stored by
                // PlayMovie.
                Handheld.PlayFullScreenMovie(path, Color.black, _fsMode, FullScreenMovieScalingMode.AspectFit);
            },
            (DownloadRequest download) =>
            {
                // Failed:
                this.isWaitingForDownload = false;
                if (download == null)
                {
                    Debug.LogWarning("Download failed, and download request is null");
                    return;
                }
                Debug.LogWarning("Download request failure: " + download.requestName);
                this.CompleteMovie(StreamingVideo.MovieStopReason.Error);
            }
        );

        Debug.Log("EXIT PlayMovie: mobile [" + url + "]");
    }

    void CompleteMovie(StreamingVideo.MovieStopReason reason)
    {
        // State is reset and the movie dropped before the callback runs, so a callback that sets a
        // new movie is not undone afterwards.
        playTime = 0f;
        isVisible = false;
        hasMovie = false;
        if (onMovieComplete != null)
        {
            onMovieComplete(reason);
        }
    }

    void Update()
    {
        if (isWaitingForDownload)
        {
            return;
        }

        // Toggles full screen every frame while the leave request stands and the game is still
        // full screen.
        if (_isWantHideFullScreen && Facades<GUILayoutFacade>.Instance != null && Facades<GUILayoutFacade>.Instance.isFullScreen)
        {
            Facades<GUILayoutFacade>.Instance.ToggleFullscreen();
        }

        if (isWaitingToFinish)
        {
            // Waits while a full-screen toggle is in progress. After that it completes on the
            // first frame more than one second past startTime; started at 10.0s, completion fires
            // just after 11.0s.
            if ( Facades<GUILayoutFacade>.Instance == null || !Facades<GUILayoutFacade>.Instance.isTogglingFullScreen)
            {
                // Seems the video completes all instantly, so we add a 1s delay to enforce the behaviour to wait for the video to actually complete:
                if (Time.realtimeSinceStartup - startTime > 1.0f)
                {
                    isWaitingToFinish = false;
                    CompleteMovie(StreamingVideo.MovieStopReason.Finished);
                }
            }
        }

        // Completion above is checked before this, so it runs even while hidden or after the movie
        // is dropped.
        if (!isVisible || !hasMovie)
        {
            return;
        }

        if (isReadyToPlay)
        {
            // Cleared before the callbacks so the ready step runs once per SetVisiblity(true).
            isReadyToPlay = false;
            if (Application.isEditor)
            {
                // In the editor the movie is completed as BuildOnly and onMovieReady is not
                // called.
                CompleteMovie(StreamingVideo.MovieStopReason.BuildOnly);
            }
            else
            {
                if (onMovieReady == null)
                {
                    Debug.LogError("Cannot play movie as no ready action provided!");
                }
                else
                {
                    onMovieReady(this);
                }
            }
        }
        // In the frame the ready step runs, the download starts right after the ready callback.
        if (isWaitingToPlay)
        {
            isWaitingToPlay = false;

            PlayMovieMobile();
        }
    }
}
