/*
 * Holds one server request: its parameters as a string dictionary, an attempt count, the response
 * as an ordered list of key/value string pairs plus parsed JSON, and success and failure callbacks
 * that receive the request itself. Request lookups walk the dictionary by position in its
 * enumeration order. Response lookups scan the pair list for the first matching key and return an
 * empty string or false when nothing matches.
 */
using System.Collections.Generic;
using LitJson;

public class DataBaseRequest
{
	private const string JSON_KEY = "json";
	private const string ERROR_KEY = "error";

	/// <summary>
	/// Callbacks get the whole request back, so a handler can read responseStrings, responseData or
	/// error from the same object.
	/// </summary>
	public delegate void DataBaseReturnFunction(DataBaseRequest request);

	public DataBaseReturnFunction onSuccessFunction = null;
	public DataBaseReturnFunction onFailFunction = null;

	public Dictionary<string, string> requestStrings;
	public int numAttempts = 0;
	public List<KeyValuePair<string, string>> responseStrings;
    public JsonData responseData;
    public string saveDataType = null;

	public string SaveDataKey = null;

	public bool isRequestToBeQueuedIfUserIsNotSignedIn = false;
	public bool isRequestEncrypted = false;


	public bool isResponseGoingToBeEncrypted = true;
    public DataBaseRequest()
	{
        this.requestStrings = new Dictionary<string, string>();
        this.responseStrings = new List<KeyValuePair<string, string>>();
        responseData = new JsonData();
	}

	public static bool DO_DEBUG = false;

	/// <summary>
	/// Walks the dictionary's enumeration order until the position matches, so each call is linear;
	/// index 1 returns the second key enumerated, and any index outside 0 to Count-1, including
	/// negatives, gives an empty string.
	/// </summary>
	public string getRequestKey(int idx) 
	{
		int count = 0;
		foreach(KeyValuePair<string, string> pair in requestStrings)
		{
			if(count==idx)
			{
				return pair.Key;
			}

			count++;
		}

		return string.Empty;
	}

	/// <summary>
	/// Uses the same positional walk as getRequestKey, so equal indexes pair a key with its own
	/// value.
	/// </summary>
	public string getRequestValue(int idx) 
	{
		int count = 0;
		foreach(KeyValuePair<string, string> pair in requestStrings)
		{
			if(count==idx)
			{
				return pair.Value;
			}

			count++;
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Returns the value of the first response pair keyed "error", or an empty string when there is
	/// none, so an empty result cannot tell a missing error from an empty one.
	/// </summary>
	public string error
	{
		get
		{
			foreach(KeyValuePair<string, string> response in responseStrings)
			{
				if(response.Key == ERROR_KEY)
				{
					return response.Value;
				}
			}
			return string.Empty;
		}
	}
	
	public bool responseContainsKey(string key)
	{
		foreach(KeyValuePair<string, string> response in responseStrings)
		{
			if(response.Key == key)
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Get the string response from the server for the given key.
    /// </summary>
	public string getResponseValue(string key)
	{
		// Only the first pair with the key is returned, because the list can hold repeated keys
		// and later ones are never reached.
		foreach(KeyValuePair<string, string> response in responseStrings)
		{
			if(response.Key == key)
			{
				return response.Value;
			}
		}
		return string.Empty;
	}
}
