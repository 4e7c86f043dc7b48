/*
 * Sends game commands to a web service as form posts, one at a time. Each public method builds a
 * DataBaseRequest with a command name, its parameters, success and fail callbacks and encryption
 * flags, then hands it to startNewDatabaseRequest. That method holds most commands in a backlog
 * until the user signs in, and queues the rest while another request is in flight.
 * startDatabaseRequest encodes the request, XOR-encrypted through SaveDataFacade when asked, and
 * starts the databaseRequest coroutine, which polls with a timeout and retries.
 * onResponseDecrypted then splits the '#'-separated key=value reply, fires a callback and starts
 * the next queued request. StartOperation must run before any request, since it creates both
 * queues and reads the service URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Yowie;

public class WebServiceFacade : MonoBehaviour, IQueuedOperation
{
  /// <summary>
  /// Used as the request parameter name for the stickers JSON, and as the response key whose value
  /// becomes responseData and ends parsing in onResponseDecrypted.
  /// </summary>
  private const string JSON_KEY = "json";
  private const string DB_URL_KEY = "url";
  private const string ERROR_KEY = "error";
  /////////////////////////////////////////////////////////////////
  // Implements IQueuedOperation
  /////////////////////////////////////////////////////////////////
  #region IQueuedOperation implementation
  private OperationStage _operationStage;
  /// <summary>
  /// StartOperation sets this to COMPLETE once the queues and URL are ready.
  /// </summary>
  public OperationStage operationStage {
    get {
      return _operationStage;
    }
    set {
      _operationStage = value;
    }
  }

  /// <summary>
  /// OperationQueueComplete treats null or an empty queue as done, and sets it to null at that
  /// point.
  /// </summary>
  public OperationQueue operationQueue;
  #endregion

  #region Constants

  /// <summary>
  /// The time to wait for a response from a web service.
  /// After this time elapses, try to send the again, by default 3 times max,
  /// and if still no response fail.
  /// </summary>
  private const float CONNECTION_TIMEOUT = 10.0f;

  /// <summary>
  /// This is the number of times a particular request will be sent if no response is received.
  /// </summary>
  private const int MAX_RETRYS = 3;

  /// <summary>
  /// Gates most logging, but some calls (deactivate, the encryption warning in
  /// startDatabaseRequest) log regardless.
  /// </summary>
  private bool DO_DEBUG = false;

  #endregion

  #region Private members

  private string heldEncryptedKey = string.Empty;
  /// <summary>
  /// When non-empty, startDatabaseRequest adds it to the request as "vid" before encoding.
  /// </summary>
  private string sessionId = string.Empty;

  /// <summary>
  /// Set in Awake, so Instance is null before this component wakes.
  /// </summary>
  static WebServiceFacade _instance;

  /// <summary>
  /// Read from the "webService" entry of the "config" JSON in StartOperation; it stays empty if
  /// that config is not loaded.
  /// </summary>
  static string dbURL = string.Empty;

  /// <summary>
  /// The request queue.
  /// </summary>
  private Queue<DataBaseRequest> databaseRequestQueue;
  /// <summary>
  /// Requests made while signed out whose command is not on the allowed list in
  /// startNewDatabaseRequest; onUserActive replays them after sign-in or registration.
  /// </summary>
  private Queue<DataBaseRequest> databaseRequestBacklog;
  /// <summary>
  /// The one request currently being sent; the coroutine and every response handler read this
  /// field, which is why only one request may run at once.
  /// </summary>
  private DataBaseRequest requestInProgress;

  #endregion
  /// <summary>
  /// When true, a finished request is treated as failed and the connection check as offline;
  /// onRecheckInternetFailed sets it back to false.
  /// </summary>
  public bool doFailNextRequestForTestingPurposes = false;

  #region Facade Instance
  public static WebServiceFacade Instance {
    get {
      return _instance;
    }
  }
  #endregion

  /// <summary>
  /// Rebuilt on every attempt in startDatabaseRequest, including retries.
  /// </summary>
  private WWWForm formData;
  /// <summary>
  /// Taken with Time.realtimeSinceStartup, so the timeout ignores Time.timeScale.
  /// </summary>
  private float _connectionStartTime;
  private int keyValuePairIdx; //index of the key value pair

  private bool _isSignedIn = false;
  public bool IsSignedIn {
      get {
          return _isSignedIn;
      }
  }

  /// <summary>
  /// True from startDatabaseRequest until a success or failure handler clears it; while true, new
  /// requests wait in databaseRequestQueue.
  /// </summary>
  private bool _isRequestInProgress = false;

  private string resetUserId;
  
  string tEncryptedKey;
  string tEncryptedVal;
  /// <summary>
  /// Id of the GUIYowie client made by showConnectionLimitedMessage; 0 means none was created.
  /// </summary>
  private int _guiYowieClientId;
  
  #region UnityExtension

  void Awake() {
    _instance = this;
  }
  #endregion
  /// <summary>
  /// Init the web service facade
  /// </summary>
  public void StartOperation() {
    // The queues are created here, so calling startNewDatabaseRequest before StartOperation would
    // use null queues.
    Facades<WebServiceFacade>.Register(this);

    databaseRequestQueue = new Queue<DataBaseRequest>();
    databaseRequestBacklog = new Queue<DataBaseRequest>();

    JsonData json = JsonLoader.data ("config");
    if (json != null) {
      // The cast assumes the "webService" entry is a string.
      dbURL = (string)json["webService"];
    }

    Debug.Log ("WebServiceFacade: Initialise");
    // Initialisation is synchronous, so the stage is COMPLETE as soon as this method returns.
    _operationStage = OperationStage.COMPLETE;
  }
  
  /// <summary>
  /// Reports true when no queue is set or it has no operations left, and drops the reference in
  /// that case.
  /// </summary>
  public bool OperationQueueComplete ()
  {
    if ( operationQueue == null || operationQueue.GetOperationQueueLength() == 0)
    {
      operationQueue = null;
      return true;
    }
    return false;
  }

  public void InitSaveData() {
    // Plain assignment replaces any onSave handler already set on SaveDataFacade.
    Facades<SaveDataFacade>.Instance.onSave = onDatabaseSave;
  }

  /// <summary>
  /// Only the "stickers" key is sent; other persistent objects are ignored. The request has no
  /// callbacks, and is dropped rather than backlogged when not signed in, because the check happens
  /// here before startNewDatabaseRequest.
  /// </summary>
  private void onDatabaseSave(IPersistent pobj, string data) {
    switch (pobj.persistenceKey) {
      case "stickers":
        DataBaseRequest request = new DataBaseRequest();
        request.isRequestEncrypted = true;
        request.SaveDataKey = Instance.persistenceKey;
        request.isResponseGoingToBeEncrypted = false;
        request.requestStrings.Add("command", "saveStickersOwned");
        request.requestStrings.Add("userID", Ranger.Instance.id);
        request.requestStrings.Add(JSON_KEY, data);
        if (_isSignedIn)
          startNewDatabaseRequest (request);
        break;
    }
  }

  /// <summary>
  /// Drains the backlog and rewrites "userID" and "userId" to the id of the ranger just loaded. It
  /// is called from inside a success callback while _isRequestInProgress is still true, so each
  /// replayed request lands in databaseRequestQueue and starts after the current one finishes.
  /// </summary>
  private void onUserActive() {
    if (databaseRequestBacklog.Count > 0) {
      DataBaseRequest request;
      do {
        request = databaseRequestBacklog.Dequeue ();
        if (request.requestStrings.ContainsKey ("userID")) {
          request.requestStrings ["userID"] = Ranger.Instance.id;
        }
        if (request.requestStrings.ContainsKey ("userId")) {
          request.requestStrings ["userId"] = Ranger.Instance.id;
        }
        startNewDatabaseRequest (request);
      } while (databaseRequestBacklog.Count > 0);
    }
  }

  #region Web Services - Signin
  
  public delegate void ReturnParamFunction(string param);
  public delegate void ReturnFunction();

  /// <summary>
  /// Both request and response are encrypted with the facade's own "webservice" key.
  /// </summary>
  public void signin(ReturnParamFunction onValid, ReturnFunction onFail, string username, string password) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: Sign in");
    }
    DataBaseRequest.DataBaseReturnFunction signinSuccess = delegate (DataBaseRequest response) {
      // The current ranger is signed out before the returned one is loaded, and _isSignedIn is set
      // before onUserActive so the replayed backlog passes the sign-in gate.
      Ranger.Instance.SignOut ();
      _isSignedIn = true;
      Ranger.Instance.LoadRanger (response.getResponseValue ("ranger").LoadJson (), true);
      onUserActive();
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Signin complete.");

      // onValid receives the "userId" value from the response.
      if (onValid != null) onValid(response.getResponseValue("userId"));
    };
    DataBaseRequest.DataBaseReturnFunction signinFailed = delegate (DataBaseRequest response) {
      _isSignedIn = false;
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Signin failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };

    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = signinSuccess;
    request.onFailFunction = signinFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = true;
    request.SaveDataKey = Instance.persistenceKey;

    request.requestStrings.Add("command", "login");
    request.requestStrings.Add("username", username);
    request.requestStrings.Add("password", password);

    startNewDatabaseRequest (request);
  }
  
  /// <summary>
  /// Only clears the local flag; nothing is sent. Later requests not on the allowed list go to the
  /// backlog.
  /// </summary>
  public void signout() {
    _isSignedIn = false;
  }
  
  #endregion
  
  #region Web Services - Password Utils


  /// <summary>
  /// Allowed while signed out; on success onValid gets the "parentEmail" value from the decrypted
  /// response.
  /// </summary>
  public void forgottenPassword(ReturnParamFunction onValid, ReturnFunction onFail, string username) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: forgottenPassword for " + username);
    }
    DataBaseRequest.DataBaseReturnFunction forgottenSuccess = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("EMAIL ====== " + response.getResponseValue("parentEmail"));

      if (onValid != null) onValid(response.getResponseValue("parentEmail"));
    };

    DataBaseRequest.DataBaseReturnFunction forgottenFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: forgotten Password failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };

    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = forgottenSuccess;
    request.onFailFunction = forgottenFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = true;
    request.SaveDataKey = Instance.persistenceKey;

    request.requestStrings.Add("command", "forgottenPassword");
    request.requestStrings.Add("username", username);

    startNewDatabaseRequest (request);
  }

  /// <summary>
  /// The user id comes from ExternalMessageHandler.inputUserId, not from the signed-in ranger, so
  /// this works while signed out.
  /// </summary>
  public void resetPassword(ReturnParamFunction onValid, ReturnFunction onFail, string password) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: reset for " + ExternalMessageHandler.Instance.inputUserId);
    }
    DataBaseRequest.DataBaseReturnFunction rSuccess = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: reset." + response.getResponseValue ("username"));

      if (onValid != null) onValid(response.getResponseValue("username"));
    };

    DataBaseRequest.DataBaseReturnFunction rFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: reset Password failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };

    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = rSuccess;
    request.onFailFunction = rFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = true;
    request.SaveDataKey = Instance.persistenceKey;

    request.requestStrings.Add("command", "resetPassword");
    request.requestStrings.Add("userId", ExternalMessageHandler.Instance.inputUserId);
    request.requestStrings.Add("password", password);

    startNewDatabaseRequest (request);
  }

  /// <summary>
  /// Logs unconditionally, and expects a plain-text response since isResponseGoingToBeEncrypted is
  /// false.
  /// </summary>
  public void deactivate(ReturnParamFunction onValid, ReturnFunction onFail) {
    Debug.Log ("WEB SERVICE FACADE: deactivate for " + ExternalMessageHandler.Instance.inputUserId);
    DataBaseRequest.DataBaseReturnFunction deactivateSuccess = delegate (DataBaseRequest response) {
      Debug.Log ("WEB SERVICE FACADE: deactivate." + response.getResponseValue ("userId"));

      if (onValid != null) onValid(response.getResponseValue("userId"));
    };

    DataBaseRequest.DataBaseReturnFunction deactivateFailed = delegate (DataBaseRequest response) {
      Debug.LogWarning ("WEB SERVICE FACADE: deactivate failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };

    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = deactivateSuccess;
    request.onFailFunction = deactivateFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = false;
    request.SaveDataKey = Instance.persistenceKey;

    request.requestStrings.Add("command", "deactivate");
    request.requestStrings.Add("act", "update");
    request.requestStrings.Add("userId", ExternalMessageHandler.Instance.inputUserId);

    startNewDatabaseRequest (request);
  }
  #endregion

  #region Web services - Register

  /// <summary>
  /// Register a ranger.
  /// </summary>
  /// <param name="ranger">Ranger.</param>
  /// <param name="password">Password.</param>
  /// <param name="email">Email.</param>
  public void register(ReturnParamFunction onValid, ReturnFunction onFail, Ranger ranger, string password, string email) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: Register " + ranger.avatar);
    }
    // Same order as sign-in: set the flag, load the ranger, then replay the backlog. Unlike
    // sign-in it does not sign the current ranger out first, and passes false to LoadRanger.
    DataBaseRequest.DataBaseReturnFunction registerSuccess = delegate(DataBaseRequest response) {
      _isSignedIn = true;
      Ranger.Instance.LoadRanger(response.getResponseValue("ranger").LoadJson(), false);
			// Records the newly loaded username through SetPastUsername.
			Ranger.Instance.SetPastUsername(Ranger.Instance.Username);
      onUserActive();
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Register complete.");

      if (onValid != null) onValid(response.getResponseValue("userId"));
    };
    
    DataBaseRequest.DataBaseReturnFunction registerFailed = delegate (DataBaseRequest response) {
      _isSignedIn = false;
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Register failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };

    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = registerSuccess;
    request.onFailFunction = registerFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = true;
    request.SaveDataKey = Instance.persistenceKey;

    request.requestStrings.Add("command", "register");
    request.requestStrings.Add("username", ranger.Username);
    request.requestStrings.Add("password", password);
    request.requestStrings.Add("parentEmail", email);
    request.requestStrings.Add("yowie", ranger.Yowie.ToString());
    request.requestStrings.Add("ranger", ranger.Gender.ToString());
    request.requestStrings.Add("avatar", ranger.avatar);
    request.requestStrings.Add("level", ranger.level.ToString());

    startNewDatabaseRequest (request);
  }

  /// <summary>
  /// Sends one field per call, named by option. For example, option "level" with level 4 sends
  /// command=updateRanger, userId, level=4. An unknown option sends only command and userId.
  /// </summary>
  public void updateRanger(ReturnParamFunction onValid, ReturnFunction onFail, Ranger ranger, string option) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: Update ranger" + option);
    }
    DataBaseRequest.DataBaseReturnFunction updateSuccess = delegate(DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Update complete.");

      if (onValid != null) onValid(response.getResponseValue("userId"));
    };
    
    DataBaseRequest.DataBaseReturnFunction updateFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Update failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };
    
    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = updateSuccess;
    request.onFailFunction = updateFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = false;
    request.SaveDataKey = Instance.persistenceKey;

    request.requestStrings.Add("command", "updateRanger");
    request.requestStrings.Add("userId", ranger.id);
    switch(option) {
      case "username": request.requestStrings.Add(option, ranger.Username); break;
      case "yowie": request.requestStrings.Add(option, ranger.Yowie.ToString()); break;
      case "ranger": request.requestStrings.Add(option, ranger.Gender.ToString()); break;
      case "level": request.requestStrings.Add(option, ranger.level.ToString()); break;
      case "avatar": request.requestStrings.Add(option, ranger.avatar); break;
    }


    startNewDatabaseRequest (request);
  }

  /// <summary>
  /// onValid receives the server's "suggestion" value; allowed while signed out.
  /// </summary>
  public void generateUsername(ReturnParamFunction onValid, ReturnFunction onFail, string gender, string username) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: Generate username");
    }
    DataBaseRequest.DataBaseReturnFunction generateSuccess = delegate(DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Generate complete.");

      if (onValid != null) onValid(response.getResponseValue("suggestion"));
    };
    
    DataBaseRequest.DataBaseReturnFunction generateFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Generate username failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };
    
    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = generateSuccess;
    request.onFailFunction = generateFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = true;
    request.SaveDataKey = Instance.persistenceKey;

    request.requestStrings.Add("command", "generateUsername");
    request.requestStrings.Add("username", username);
    request.requestStrings.Add("gender", gender);

    startNewDatabaseRequest (request);
  }
  #endregion

  #region Web services - Save
  /// <summary>
  /// saveDataType "ranger" makes startDatabaseRequest add an "eK" field, and the payload is
  /// encrypted with the ranger's persistence key rather than "webservice".
  /// </summary>
  public void saveCrystals(ReturnParamFunction onValid, ReturnFunction onFail, Ranger ranger, int crystals, string notes) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: Save crystals");
    }

    DataBaseRequest.DataBaseReturnFunction saveSuccess = delegate(DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Update complete.");

      if (onValid != null) onValid(response.getResponseValue("userId"));
    };

    DataBaseRequest.DataBaseReturnFunction saveFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Update failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };

    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = saveSuccess;
    request.onFailFunction = saveFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = false;
    request.saveDataType = "ranger";
    request.SaveDataKey = Ranger.Instance.persistenceKey;

    request.requestStrings.Add("command", "saveCrystals");
    request.requestStrings.Add("userId", ranger.id);
    request.requestStrings.Add("crystals", crystals.ToString());
    request.requestStrings.Add("notes", notes);

    startNewDatabaseRequest (request);
  }


  /// <summary>
  /// Same shape as saveCrystals, but with no start-of-call log.
  /// </summary>
  public void saveXP(ReturnParamFunction onValid, ReturnFunction onFail, Ranger ranger, int xp, string notes) {
    DataBaseRequest.DataBaseReturnFunction saveSuccess = delegate(DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Update complete.");

      if (onValid != null) onValid(response.getResponseValue("userId"));
    };
    
    DataBaseRequest.DataBaseReturnFunction saveFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Update failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };
    
    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = saveSuccess;
    request.onFailFunction = saveFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = false;
    request.saveDataType = "ranger";
    request.SaveDataKey = Ranger.Instance.persistenceKey;
    
    request.requestStrings.Add("command", "saveXP");
    request.requestStrings.Add("userId", ranger.id);
    request.requestStrings.Add("xp", xp.ToString());
    request.requestStrings.Add("notes", notes);
    
    startNewDatabaseRequest (request);
  }


  /// <summary>
  /// Saves the answered.
  /// </summary>
  /// <param name="onValid">On valid.</param>
  /// <param name="onFail">On fail.</param>
  /// <param name="ranger">Ranger.</param>
  /// <param name="total">Total.</param>
  public void saveAnswered(ReturnParamFunction onValid, ReturnFunction onFail, Ranger ranger, int total) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: Save quiz answered");
    }
    
    DataBaseRequest.DataBaseReturnFunction saveSuccess = delegate(DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Update complete.");
      
      if (onValid != null) onValid(response.getResponseValue("userId"));
    };
    
    DataBaseRequest.DataBaseReturnFunction saveFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Update failed. Error message [" + response.error + "]");
      
      if (onFail != null) onFail();
    };
    
    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = saveSuccess;
    request.onFailFunction = saveFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = false;
    request.saveDataType = "ranger";
    request.SaveDataKey = Ranger.Instance.persistenceKey;

    request.requestStrings.Add("command", "saveQuizAnswered");
    request.requestStrings.Add("userId", ranger.id);
    request.requestStrings.Add("quiz", ranger.quiz);
    // Concatenation with string.Empty turns the int into its decimal text, e.g. 12 becomes "12".
    request.requestStrings.Add("total", string.Empty + total);
    
    startNewDatabaseRequest (request);
  }

  /// <summary>
  /// The metric is logged before the request is built, so it is recorded even if the request is
  /// later backlogged or fails. For example, level 3 and gameId "g1" log "Level 3" and "Game: g1".
  /// </summary>
  public void saveGame(ReturnParamFunction onValid, ReturnFunction onFail, Ranger ranger, string gameId, int level, int crystals, int xp) {
    // Track game level complete metrics
    Facades<TrackingFacade>.Instance.LogMetric("Level "+level, "Game: "+gameId, false);

    DataBaseRequest.DataBaseReturnFunction saveSuccess = delegate(DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Update complete.");
      
      if (onValid != null) onValid(response.getResponseValue("userId"));
    };
    
    DataBaseRequest.DataBaseReturnFunction saveFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Update failed. Error message [" + response.error + "]");
      
      if (onFail != null) onFail();
    };
    
    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = saveSuccess;
    request.onFailFunction = saveFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = false;
    request.saveDataType = "ranger";
    request.SaveDataKey = Ranger.Instance.persistenceKey;
    
    request.requestStrings.Add("command", "saveGame");
    request.requestStrings.Add("userId", ranger.id);
    request.requestStrings.Add("gameId", gameId);
    request.requestStrings.Add("level", level.ToString());
    request.requestStrings.Add("crystals", crystals.ToString());
    request.requestStrings.Add("xp", xp.ToString());
    
    startNewDatabaseRequest (request);
  }
  #endregion

  #region Web services - Ranger Data
  /// <summary>
  /// Requests the current signed in Ranger's stickersOwned data
  /// </summary>
  /// <param name='onValid'>
  /// Called with the stickersOwned value when the request succeeds.
  /// </param>
  /// <param name='onFail'>
  /// Called when the request fails.
  /// </param>
  public void getStickersOwned(ReturnParamFunction onValid, ReturnFunction onFail) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: getStickersOwned");
    }
    DataBaseRequest.DataBaseReturnFunction requestSuccess = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.Log ("WEB SERVICE FACADE: Stickers owned complete.");

      if (onValid != null) onValid(response.getResponseValue("stickersOwned"));
    };
    
    DataBaseRequest.DataBaseReturnFunction requestFailed = delegate (DataBaseRequest response) {
      if (DO_DEBUG)
        Debug.LogWarning ("WEB SERVICE FACADE: Stickers owned failed. Error message [" + response.error + "]");

      if (onFail != null) onFail();
    };
    
    DataBaseRequest request = new DataBaseRequest();
    request.onSuccessFunction = requestSuccess;
    request.onFailFunction = requestFailed;
    request.isRequestEncrypted = true;
    request.isResponseGoingToBeEncrypted = true;
    request.SaveDataKey = Instance.persistenceKey;

    // This command uses "userID" with a capital D; onUserActive rewrites both spellings.
    request.requestStrings.Add("command", "getStickersOwned");
    request.requestStrings.Add("userID", Ranger.Instance.id);
    
    startNewDatabaseRequest (request);
  }
  #endregion

  #region Web services - General
  /// <summary>
  /// Starts the new database request.
  /// </summary>
  public void startNewDatabaseRequest(DataBaseRequest newRequest) {
    // Signed out, only the listed commands go through; any other is backlogged with no callback
    // until onUserActive runs.
    if (!_isSignedIn) {
      switch(newRequest.requestStrings ["command"]) {
      case "register":
      case "login":
      case "init":
      case "deactivate":
      case "resetPassword": 
      case "forgottenPassword":
      case "validateCode":
      case "generateUsername":
      case "saveQuestionAnswer":
        break;
      default:
        databaseRequestBacklog.Enqueue (newRequest);
        return;
      }
    }
    // One request at a time: extra ones wait in FIFO order and enqueueNextRequest starts them one
    // by one.
    if (_isRequestInProgress) {
      if (DO_DEBUG) {
        Debug.Log ("WebServiceFacade: Request in progress. Queueing [" + newRequest.requestStrings ["command"] + "]");
      }
      databaseRequestQueue.Enqueue(newRequest);
    } else {
      // Reset so the retry count starts fresh; startDatabaseRequest raises it to 1 on the first
      // send.
      newRequest.numAttempts = 0;
      startDatabaseRequest (newRequest);
    }
  }
  
  /// <summary>
  /// Starts the database request.
  /// </summary>
  /// <param name="request">Request.</param>
  private void startDatabaseRequest(DataBaseRequest request) {
    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: startDatabaseRequest");
    }
    // Set before any async work, because the encryption callback, coroutine and handlers all read
    // requestInProgress.
    requestInProgress = request;
    
    _isRequestInProgress = true;
    
    keyValuePairIdx = 0;
    
    // Counted per send, so the retry check in databaseRequest sees 1 after the first attempt.
    request.numAttempts++;
    formData = new WWWForm ();

    if (sessionId.Length > 0) {
      request.requestStrings.Add ("vid", sessionId);
    }

    if (request.isRequestEncrypted) {
      if (DO_DEBUG) {
        Debug.Log ("WEB SERVICE FACADE: Starting Encryption");
      }
      // This warning logs even when DO_DEBUG is false.
      Debug.LogWarning ("WEB SERVICE FACADE: Starting Encryption " + request.requestStrings ["command"]);
			// Builds a query-style string with a leading '&'. Values are URL-escaped and null
			// becomes empty; keys are not escaped. For example, command=login and username "a b"
			// give "&command=login&username=a%20b&e=1".
			string dataToEncrypt = string.Empty;
      foreach(KeyValuePair<string, string> kvp in request.requestStrings) {
				dataToEncrypt += "&" + kvp.Key + "=" + Uri.EscapeDataString(kvp.Value ?? string.Empty);
      }
			dataToEncrypt += "&e=1";
      // Encrypt reports whether it started. The callback runs later, adds the ciphertext as
      // "eParam", adds "eK" for ranger saves, and only then starts the coroutine, so nothing is
      // posted until encryption finishes.
      bool started = Facades<SaveDataFacade>.Instance.Encrypt(EncryptionType.XOR, dataToEncrypt, request.SaveDataKey, delegate(string encrypted) {
				formData.AddField("eParam", encrypted);
				if (request.saveDataType != null) {
					formData.AddField("eK", request.saveDataType);
				}
				StartCoroutine (databaseRequest (dbURL, formData));
      }, Encryption.ExecutionMode.Asynchronous, "WebServiceFacade");
      
      // If encryption never started, the request fails at once and the queue moves on; the
      // coroutine is not run.
      if (!started) {
        if (DO_DEBUG) {
          Debug.LogError ("WEB SERVICE FACADE: Encryption did not start!");
        }
        if (request.onFailFunction != null)
          request.onFailFunction (request);
        _isRequestInProgress = false;
        enqueueNextRequest ();
      }
    } else {
      // Unencrypted requests post every pair as its own form field.
      foreach(KeyValuePair<string, string> kvp in request.requestStrings) {
        formData.AddField(kvp.Key, kvp.Value);
      }
      
      StartCoroutine (databaseRequest (dbURL, formData));
    }
  }
  
  /// <summary>
  /// Routes the next queued request back through startNewDatabaseRequest, so the sign-in gate is
  /// applied again.
  /// </summary>
  private void enqueueNextRequest() {
    if (databaseRequestQueue.Count > 0) {
      startNewDatabaseRequest (databaseRequestQueue.Dequeue ());
    }
  }

  /// <summary>
  /// Counts waiting requests, not the one in flight. The backlog counts only when signed in: with 2
  /// queued and 3 backlogged while signed out, this returns 2.
  /// </summary>
  public int GetDatabaseQueueLength() {
    int c = databaseRequestQueue.Count;
    if (_isSignedIn) {
      c += databaseRequestBacklog.Count;
    }
    return(c);
  }

  /// <summary>
  /// Database requests the specified dbURL and formData.
  /// </summary>
  /// <returns>The request.</returns>
  /// <param name="dbURL">Db UR.</param>
  /// <param name="formData">Form data.</param>
  private IEnumerator databaseRequest(string dbURL, WWWForm formData) {
    if (DO_DEBUG) {
      Debug.LogWarning ("WEB SERVICE FACADE: Launching databaseRequest. "+dbURL);
    }
    // Posting a WWWForm makes this a POST to the service URL.
    WWW www = new WWW(dbURL, formData);
    _connectionStartTime = Time.realtimeSinceStartup;
    // Checks once per frame end and stops on completion, on an error, or when CONNECTION_TIMEOUT
    // (10 s) has passed.
    do {
      yield return new WaitForEndOfFrame();
      if (www.isDone || (www.error != null && www.error.Length > 0))
        break;
    }
    while (Time.realtimeSinceStartup < _connectionStartTime + CONNECTION_TIMEOUT);
    

    // Failure means an error text, the timeout having passed, or the test flag.
    if (www.error != null && www.error.Length > 0 || (Time.realtimeSinceStartup > _connectionStartTime + CONNECTION_TIMEOUT || doFailNextRequestForTestingPurposes))
    {
      // With MAX_RETRYS 3, failures after attempts 1 and 2 resend, and the third is accepted, so a
      // request is sent up to three times. A retry calls startDatabaseRequest directly, skipping
      // the queue and keeping _isRequestInProgress true.
      if (requestInProgress.numAttempts < MAX_RETRYS) {
        if (DO_DEBUG) {
          Debug.Log ("WEB SERVICE FACADE: Request failed. Retrying...");
        }
        startDatabaseRequest (requestInProgress);
      } else {
        if (DO_DEBUG) {
          Debug.Log ("WEB SERVICE FACADE: Request failed [" + MAX_RETRYS + "] times. Accepting failure.");
        }
        requestInProgress.responseStrings.Add(new KeyValuePair<string, string>(ERROR_KEY, www.error));
        // The fail callback waits for the connection check, which goes to onInternetCheckFinished.
        ExternalMessageHandler.Instance.RequestInternetConnection(onInternetCheckFinished);
      }
    } else {
      if (DO_DEBUG) {
        Debug.Log ("WEB SERVICE FACADE: Raw response [" + www.text + "] encrypt [" + requestInProgress.isResponseGoingToBeEncrypted + "]");
      }
      if (requestInProgress.isResponseGoingToBeEncrypted) {
        // The reply is decrypted with the same key used for the request, then handed to
        // onResponseDecrypted.
        Facades<SaveDataFacade>.Instance.Decrypt(EncryptionType.XOR, www.text, requestInProgress.SaveDataKey, onResponseDecrypted, Encryption.ExecutionMode.Asynchronous, "WebServiceFacade");
      } else {
        onResponseDecrypted(www.text);
      }
    }
  }

  /// <summary>
  /// The test flag overrides a positive check, so a forced failure always takes the
  /// limited-connection path.
  /// </summary>
  private void onInternetCheckFinished(bool hasInternet) {
    if (hasInternet && !doFailNextRequestForTestingPurposes) {
      onRecheckInternetSucess();
    } else {
      onRecheckInternetFailed();
    }
  }

  /// <summary>
  /// Shows the weak-connection alert, fails the request and clears the in-progress flag. It does
  /// not call enqueueNextRequest, so queued requests stay put until another request is started
  /// through startNewDatabaseRequest and completes.
  /// </summary>
  private void onRecheckInternetFailed() {
    doFailNextRequestForTestingPurposes = false;
    showConnectionLimitedMessage();
    if (requestInProgress.onFailFunction != null)
      requestInProgress.onFailFunction (requestInProgress);
    
    _isRequestInProgress = false;
  }

  /// <summary>
  /// The connection is fine, so the request still fails, but the queue continues.
  /// </summary>
  private void onRecheckInternetSucess() {
    if (requestInProgress.onFailFunction != null)
      requestInProgress.onFailFunction (requestInProgress);
    
    _isRequestInProgress = false;
    enqueueNextRequest ();
  }
  
  /// <summary>
  /// Expects "key=value" pairs separated by '#'. Empty segments and those without '=' are skipped,
  /// and splitting at the first '=' only lets values contain '='. For example,
  /// "userId=42#json={...}" stores userId=42 and makes the rest the JSON data.
  /// </summary>
  private void onResponseDecrypted(string decryptedString) {
    string[] allResponses = decryptedString.Split('#');

    for (int i = 0; i < allResponses.Length; i++) 
    {
      if(allResponses[i].Length == 0 || allResponses[i].IndexOf('=') == -1)
        continue;
      string[] pair = allResponses[i].Split(new char[] { '=' }, 2);
      if (DO_DEBUG) {
        Debug.Log("WEB SERVICE FACADE: Returned key [" + pair[0] + "], returned value [" + pair[1] + "]");
      }
      if (pair[0] == JSON_KEY) {
        // LitJson's string conversion wraps the text as a string-valued JsonData; it is not parsed
        // here. Breaking the loop leaves any later pairs unread.
        requestInProgress.responseData = (JsonData)pair[1];
        break;
      }
      requestInProgress.responseStrings.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
    }

    if (DO_DEBUG) {
      Debug.Log ("WEB SERVICE FACADE: Decryption complete. decrypted response ["+decryptedString+"]");
    }

    // The error key may come from the server reply or from a failed attempt recorded in
    // databaseRequest.
    if (requestInProgress.responseContainsKey (ERROR_KEY)) {
      if (requestInProgress.onFailFunction != null)
        requestInProgress.onFailFunction (requestInProgress);
    } else {
      if (requestInProgress.onSuccessFunction != null)
        requestInProgress.onSuccessFunction (requestInProgress);
    }
    // Cleared only after the callback, so requests made inside a callback are queued and started
    // by enqueueNextRequest.
    _isRequestInProgress = false;
    enqueueNextRequest ();
  }

  /// <summary>
  /// Does nothing if GUIYowie is absent or gives client id 0. The key "Alert/ConnectionWeak" is
  /// shown as-is when no LocalisationFacade exists.
  /// </summary>
  public void showConnectionLimitedMessage() {
    if (GUIYowie.Instance != null) {
      _guiYowieClientId = GUIYowie.Instance.CreateClient();
      if (_guiYowieClientId != 0) {
        GUIYowie.Instance.SetClientPriority(_guiYowieClientId, -1);
        string msg = "Alert/ConnectionWeak";
        if (Facades<LocalisationFacade>.Instance != null) msg = Facades<LocalisationFacade>.Instance.GetString(msg);
        GUIYowie.Instance.ShowMessage(_guiYowieClientId, msg, true);
      }
    }
  }
 
  #endregion

  /// <summary>
  /// The encryption key for requests that are not tied to ranger save data.
  /// </summary>
  private string persistenceKey {
    get {
      return "webservice";
    }
  }
}
