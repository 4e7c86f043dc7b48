using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Holds the cache of CodeVO
/// </summary>
public class CodeVO
{
	private JsonData data;

	public string id;
	public string type;
	public string code;
	public int price;

	/// <summary>
	/// Needs "id", "type", "code" and "price". Price may be a JSON number or a numeric string;
	/// anything else fails int.Parse.
	/// </summary>
	public CodeVO(JsonData data)
	{
		this.data = data;

		id = (string)data["id"];
		type = (string)data["type"];
		code = (string)data["code"];
		price = int.Parse(data["price"].ToString());
	}


}


/// <summary>
/// Holds the data for hacking the unlock codes.
/// This class is used to load the unlockables.json, it contains a dictionary of all the unlockable codes.
/// </summary>
public class UnlockCodes :  PersistentBehaviour
{

	private bool codesLoaded;

	private static UnlockCodes _instance = null;

	public Dictionary<string, CodeVO> codes = new Dictionary<string, CodeVO>();

	public bool _pLoaded { get {return codesLoaded; } }

	/// <summary>
	/// Point of access for the instance of unlock codes.
	/// If there is no unlock codes running this will create one,
	/// making sure there is never more than one needed.
	/// </summary>
    public static UnlockCodes Instance
    {
        get
        {
            // Unity's bool conversion also treats a destroyed instance as missing, so a new one is
            // created.
            if (!_instance)
            {
                GameObject container = new GameObject("UnlockCodes");
                DontDestroyOnLoad(container);
                _instance = container.AddComponent<UnlockCodes>();
            }

            return _instance;
        }
    }


	/// <summary>
	/// Checks to see if code is valid and returns a CodeVo if it is.
	/// </summary>
	/// <returns>The CodeVO.</returns>
	/// <param name="code">Code.</param>
	public CodeVO ValidateCode(string code)
	{
		// Keys were upper-cased when loaded, so this match is exact and case-sensitive.
		if(code != string.Empty && codes.ContainsKey(code))
		{
			return codes[code];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Called when the codes are loaded by unlock collection manager
	/// </summary>
	/// <param name="codeData">Code data.</param>
	public void OnCodeDataLoaded(JsonData codeData)
	{
		// Codes are keyed upper-case, and the first entry wins per key. Later calls only add new
		// codes. The loaded flag is set even when the array is empty.
		for(int i=0; i<codeData["codes"].Count; i++)
		{
			string str = codeData["codes"][i]["code"].ToString().ToUpper();
			if(!codes.ContainsKey(str))
			{
				codes.Add(str, new CodeVO(codeData["codes"][i]));
			}
		}

		codesLoaded = true;
	}





	//SAVE / LOAD DATA

	public override bool isGlobal
	{
		get
		{
			return false;
		}
	}
	
	public override string persistenceKey
	{
		get
		{
			return "unlockcodes";
		}
	}

	protected override string GetSaveData ()
	{
		return null;
	}

}
