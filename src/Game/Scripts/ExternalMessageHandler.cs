using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Messages to and from the page the game runs in: the user id and name it hands in (from a reset-password
/// or deactivate link), and whether the game is online.
/// </summary>
public class ExternalMessageHandler : MonoBehaviour
{
	public static ExternalMessageHandler Instance { get; private set; }

	public bool _pIsOnline = true;
	public string inputUserId = string.Empty;
	public string inputUsername = string.Empty;
	private bool _isOfflineMode;

	void Awake()
	{
		// The last handler to wake becomes Instance.
		Instance = this;
	}

	public static void ExternalCall(string functionName, params object[] args)
	{
		Debug.Log("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
	}

	public void SetOfflineMode()
	{
		_pIsOnline = false;
		_isOfflineMode = true;
	}

	/// <summary>
	/// Tells whether the game's web service can be reached (never in offline mode).
	/// </summary>
	public void RequestInternetConnection(Action<bool> onResult)
	{
		StartCoroutine(CheckConnection(onResult));
	}

	private IEnumerator CheckConnection(Action<bool> onResult)
	{
		// In offline mode nothing yields, so onResult gets false before RequestInternetConnection
		// returns.
		if (!_isOfflineMode)
		{
			WWW www = new WWW((string)JsonLoader.data("config")["webService"]);
			yield return www;
			// Online only if the request finished without an error.
			_pIsOnline = www.error == null;
			www.Dispose();
		}
		onResult(_pIsOnline);
	}
}
