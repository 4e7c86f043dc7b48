using System;
using UnityEngine;

/// <summary>
/// Messages to and from the page the game runs in: the user id and name it hands in, and whether the game is online.
/// </summary>
public class ExternalMessageHandler : MonoBehaviour
{
	public static ExternalMessageHandler Instance { get; private set; }

	public bool _pIsOnline = true;
	public string inputUserId = string.Empty;
	public string inputUsername = string.Empty;

	void Awake()
	{
		Instance = this;
	}

	public static void ExternalCall(string functionName, params object[] args)
	{
		Debug.Log("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
	}

	public void SetOfflineMode()
	{
		_pIsOnline = false;
	}

	public void RequestInternetConnection(Action<bool> onResult)
	{
		onResult(_pIsOnline);
	}
}
