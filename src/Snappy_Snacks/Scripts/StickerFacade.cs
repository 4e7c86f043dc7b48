/*
 * Keeps the player's owned sticker ids and placed stickers, and saves them under the "stickers"
 * key. Set-up has two parts: CreateStickerDatasFromDLC builds the sticker definitions, and
 * CreateAtlases builds texture packs over several frames. The sticker book screen is only
 * initialised after the atlases exist, and Update starts that step if the definitions arrived
 * first. Saved data that arrives before the screen is ready is also held back until Update can
 * apply it. Load and OnStickersOwnedLoaded both clear the book before rebuilding it. GetSaveData
 * writes the same two arrays that Load reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FennoLio;
using LitJson;
using UnityEngine;

public class StickerFacade : PersistentBehaviour, IQueuedOperation
{
	public const int MAX_STICKERS_PER_ENVIROMENT = 10;

	private OperationStage _operationStage;

	/// <summary>
	/// Set in Awake, so it points to whichever instance woke last.
	/// </summary>
	public static StickerFacade Instance;
	public List<string> stickersOwned = new List<string>();
	public List<Sticker> stickersPlaced = new List<Sticker>();
	public List<StickerData> allStickers = new List<StickerData>();
	
	private	string _introScreenStickerId = string.Empty;
	
	/// <summary>
	/// True once UnlockIntroScreenSticker has dealt with the current intro id.
	/// </summary>
	private bool _isIntroScreenStickerUnlocked = false;
	/// <summary>
	/// Records whether the player already owned the intro sticker before it was unlocked.
	/// </summary>
	private bool _wasIntroScreenStickerUnlocked = false;
	
	private bool atlasesCreated = false;
	private bool stickersLoaded = false;
	private bool stickersInPlace = false;

	private bool isReadyToInitStickers = false;

	private int _nextStickerId = 0;

	private DLCAsset[] textureAtlases;

	public OperationStage operationStage
	{
		get { return _operationStage; }
		set { _operationStage = value; }
	}
	
	public void ResetIntroScreenSticker()
	{
		_introScreenStickerId = string.Empty;
		_isIntroScreenStickerUnlocked = _wasIntroScreenStickerUnlocked = false;
	}
	
	public string IntroScreenStickerId
	{
		get
		{
			return _introScreenStickerId;
		}
		set
		{
			_introScreenStickerId = value;
			// Changing the id clears both flags, so the next UnlockIntroScreenSticker looks at the
			// new id.
			_isIntroScreenStickerUnlocked = _wasIntroScreenStickerUnlocked = false;
		}
	}
	
	public bool HasIntroScreenStickerCode
	{
		get
		{
			return (_introScreenStickerId != null && _introScreenStickerId.Length > 0);
		}
	}
	
	public bool IsIntroStickerNew
	{
		get
		{
			// True only when the unlock gave the player a sticker they did not already own.
			return HasIntroScreenStickerCode && _isIntroScreenStickerUnlocked && !_wasIntroScreenStickerUnlocked;
		}
	}

	public bool _pAtlasesCreated { get { return atlasesCreated; } }
	public bool _pStickersLoaded { get { return stickersLoaded; } }
	public bool _pStickersInPlace { get { return stickersInPlace; } }
	public bool _pLoaded { get { return (atlasesCreated && stickersLoaded && stickersInPlace); } }

	public void Awake ()
	{
		Instance = this;
		Facades<StickerFacade>.Register(this);
		DontDestroyOnLoad (gameObject);
	}

	public void StartOperation ()
	{
		// Marks the queued operation as complete at once; loading goes on through the other
		// methods.
		_operationStage = OperationStage.COMPLETE;
	}

	public void loadPlayersStickers ()
	{
		// Set back to true by resetStickerBook when the owned list arrives. If the request fails,
		// it stays false.
		stickersInPlace = false;
		WebServiceFacade.Instance.getStickersOwned(OnStickersOwnedLoaded, () => Debug.LogError("Failed to get stickers owned/sticker positions"));
	}

	private void OnStickersOwnedLoaded (string data)
	{
		Debug.Log("[StickerFacade.OnStickersOwnedLoaded] data=[" + data + "]");
		
		// The book is cleared first, and the intro sticker is unlocked only after the new data is
		// read. That way, whether the intro sticker counts as new is judged against the fresh
		// ownership list.
		resetStickerBook();    
		
		FromString(data);
		
		UnlockIntroScreenSticker();

		if (StickerbookScreen.Instance != null && StickerbookScreen.Instance.scene != null)
			StickerbookScreen.Instance.scene.refreshStickerButtons();
	}
	
	public void CreateStickerDatasFromDLC (JsonData stickersData)
	{
		for (int i = 0; i < stickersData["stickers"].Count; ++i)
			allStickers.Add( new StickerData(stickersData["stickers"][i]) );
		
		// Without atlases the screen cannot be initialised yet, so the flag lets Update start it
		// later.
		if (atlasesCreated)
		{
			Debug.Log("CreateStickerDatasFromDLC");
			StartCoroutine(StickerbookScreen.Instance.Init(onStickersLoaded));
		}
		else
		{
			isReadyToInitStickers = true;
		}
	}

	void Update ()
	{
		if (isReadyToInitStickers && atlasesCreated)
		{
			StartCoroutine(StickerbookScreen.Instance.Init(onStickersLoaded));
			// The flag is cleared so the coroutine starts only once.
			isReadyToInitStickers = false;
		}

		if (_tmpLoadData != null && StickerbookScreen.Instance != null && StickerbookScreen.Instance.hasInited)
		{
			// Applies saved data that Load put aside while the screen was not yet initialised.
			Load(_tmpLoadData);
			_tmpLoadData = null;
		}
	}
	
	private void onStickersLoaded ()
	{
		stickersLoaded = true;
		
		if (Facades<FlowFacade>.Instance != null)
                 Facades<FlowFacade>.Instance.SetFlowCondition("StickersLoaded", true);
		// stickersInPlace is set here as well as stickersLoaded, so _pLoaded only waits on
		// atlasesCreated.
		stickersInPlace = true;
	}

	public bool IsStickerOwned (string id)
	{
		return stickersOwned.Contains(id);
	}
	
	public void SetStickerOwned (string id, bool markForSave)
	{
		Debug.LogWarning("-------------SetStickerOwned: " + id);
		// The id is appended even if it is already present. UnlockIntroScreenSticker checks
		// IsStickerOwned first to avoid a duplicate.
		stickersOwned.Add(id);
		if (markForSave)
		{
			markedForSave = true;
		}
	}
	
	public void UnlockIntroScreenSticker ()
	{
		// Runs at most once per intro id, until the id is set again or ResetIntroScreenSticker
		// clears it.
		if (!_isIntroScreenStickerUnlocked && _introScreenStickerId != null && _introScreenStickerId.Length > 0)
		{
			_wasIntroScreenStickerUnlocked = IsStickerOwned(_introScreenStickerId);
			if (!_wasIntroScreenStickerUnlocked)
			{
				// Saving is requested only when this gives the player a new sticker.
				SetStickerOwned(_introScreenStickerId, true);
			}
			_isIntroScreenStickerUnlocked = true;
		}
	}

	public Sticker AddSticker (StickerData.Environment environment, StickerData stickerData, Vector2 normPosition, float rotation, bool isFlippedVertical, bool isFlippedHorizontal, bool markForSave)
	{
		if(stickerData == null)
		{
			// A null definition, such as an id unknown to GetStickerData during Load, adds nothing
			// and returns null.
			return null;
		}
		
		Debug.LogWarning("-------------AddSticker: " + stickerData.id + ", " + markForSave);
		// Child names use the running counter padded to two digits. For example, 7 gives
		// "sticker07" and 123 gives "sticker123".
		Sticker sticker = StickerbookScreen.Instance.stickerContainer.AddChild(StickerbookScreen.Instance.stickerPrefab, "sticker" + _nextStickerId.ToString("D2")).GetComponent<Sticker>();		
		sticker.Init(environment, stickerData, normPosition, rotation, isFlippedVertical, isFlippedHorizontal);
		stickersPlaced.Add(sticker);
		_nextStickerId++;

		if(Tutorial.Instance != null)
		{
			Tutorial.Instance.OnGUIObjectCreated(sticker.GetComponent<GUIEd_Object>());
		}

		if (markForSave)
		{
			markedForSave = true;
		}

		return sticker;
	}

	public int getNumStickersInEnviroment(StickerData.Environment enviroment)
	{
		int count = 0;

		for(int i = 0; i < stickersPlaced.Count; i++)
		{
			if(stickersPlaced[i].environment != enviroment)
			{
				continue;
			}

			count++;
		}

		return count;
	}

	/// <summary>
	/// Removes only the earliest sticker in list order that is in this environment.
	/// </summary>
	public void removeFisrtStickerOfEnviroment(StickerData.Environment enviroment)
	{
		for(int i = 0; i < stickersPlaced.Count; i++)
		{
			if(stickersPlaced[i].environment != enviroment)
			{
				continue;
			}

			RemoveSticker(stickersPlaced[i]);
			break;
		}
	}

	public void removeAllStickersFromEnviroment(StickerData.Environment enviroment)
	{
		// remove in reverse order so list indexing remains correct
		for(int i = stickersPlaced.Count-1; i >= 0; i--)
		{
			if(stickersPlaced[i].environment != enviroment)
			{
				continue;
			}
			
			RemoveSticker(stickersPlaced[i]);
		}
	}
	
	public void RemoveSticker (Sticker sticker)
	{
		Debug.LogWarning("-------------RemoveSticker: " + sticker.stickerData.id);
		// RemoveSticker always requests a save; removing three stickers of one environment
		// requests it three times.
		stickersPlaced.Remove(sticker);
		Destroy(sticker.gameObject);
		markedForSave = true;
	}
	
	public void resetStickerBook ()
	{
		Debug.Log ("StickerFacade: Sticker data reset.");
		if (stickersPlaced.Count > 0)
		{
			// Objects are destroyed one at a time from the front of the list until it is empty.
			// Nothing is marked for save, because this only clears state before a reload.
			do
			{
				Destroy(stickersPlaced[0].gameObject);
				stickersPlaced.Remove(stickersPlaced[0]);                   
				
			} while (stickersPlaced.Count > 0);
		}
		
		for (int i = 0; i < allStickers.Count; ++i)
			allStickers[i].reset();
		
		stickersOwned.Clear();

		if (StickerbookScreen.Instance != null && StickerbookScreen.Instance.scene != null)
			StickerbookScreen.Instance.scene.refreshStickerButtons();

		stickersInPlace = true;
	}

	public bool IsStickerInUseInEnvironment(StickerData stickerData, StickerData.Environment environment)
	{
		foreach(Sticker sticker in stickersPlaced)
		{
			// Definitions are compared by reference, so the same StickerData object must be passed
			// in.
			if(sticker.stickerData == stickerData &&
			   sticker.environment == environment)
			{
			   	return true;
			}
		}
		
		return false;
	}
	
	public StickerData GetStickerData (string id)
	{
		// Linear search that returns the first definition with a matching id, or null if none
		// matches.
		foreach (StickerData x in allStickers)
		{
			if (x.id == id)
			{
				return x;
			}
		}

		return null;
	}

	public void CreateAtlases ()
	{
		textureAtlases = DLCFacade.Instance.GetAssetsOfType(AssetType.TEXTURE_ATLAS);
		StartCoroutine(createAtlasesStaggered());
	}
	
	public IEnumerator createAtlasesStaggered ()
	{
		if (textureAtlases != null && textureAtlases.Length > 0)
		{
			// Atlases are processed from last to first, one per step of the coroutine.
			for (int i = textureAtlases.Length - 1 ; i >= 0 ; --i)
			{
				if(textureAtlases[i] == null)
				{
					continue;
				}
				
				DLCAsset textureAtlasTexture = DLCFacade.Instance.GetAsset(AssetType.TEXTURE_ATLAS_TEXTURE, textureAtlases[i].requestName);
				
				if (textureAtlasTexture == null)
				{
					Debug.LogWarning("No texture downloaded for atlas " + textureAtlases[i].requestName);
				}
				else if (!textureAtlasTexture.hasBeenDownloaded)
				{
					Debug.LogWarning("Texture atlas texture not downloaded: " + textureAtlasTexture.requestName);
				}
				else
				{
					// Compress the atlas texture to decrease texture memory usage.
					Texture2D textureToUseTemp = textureAtlasTexture.www.texture;
							
					// The texture is compressed and then one frame is yielded before the pack is
					// built, which spreads the work across frames.
					textureToUseTemp.Compress(false);
					yield return new WaitForEndOfFrame();
					
					TexturePackManager.Create(textureToUseTemp, textureAtlases[i].www.text, textureAtlases[i].requestName);
					
					// The reference is dropped and a collection forced so the memory can be freed
					// before the next atlas.
					textureAtlases[i] = null;
					System.GC.Collect();
					
					yield return new WaitForEndOfFrame();
				}
			}
		}
		// Set even when atlases were missing, not downloaded or absent, so sticker initialisation
		// is never blocked.
		atlasesCreated = true;
		((DLCFacade_YOWAPP)DLCFacade.Instance).SetAndCheckLoadFlag(32u);
	}

	/// <summary>
	/// Holds data from Load that arrived before the screen was initialised; Update applies it and
	/// then clears it.
	/// </summary>
	private JsonData _tmpLoadData = null;

	public override void Load(JsonData data)
	{
	    if(data == null)
	    {
	       return;
	    }
	 
	    if(StickerbookScreen.Instance.hasInited == false)
    	{
    	    // Only the most recent early data is kept; an earlier one is replaced.
    	    _tmpLoadData = data;
    	    return;
    	}
	 
	    resetStickerBook();    
	    
	    Debug.Log("StickerFacade: Sticker data loaded [" + data.ToJson() + "]");
	    
		bool wasActive = StickerbookScreen.Instance.gameObject.activeSelf;

		for (int i = 0; i < data["stickersOwned"].Count; ++i)
			SetStickerOwned(((string)data["stickersOwned"][i]["stickerID"]), false);

		for (int i = 0; i < data["stickerPositions"].Count; ++i)
		{
			JsonData sticker = data["stickerPositions"][i];
			// Each position entry gives an environment name, a sticker id, normalised x and y, a
			// rotation r, and flipV and flipH, where "1" means flipped. An id with no definition
			// is skipped by AddSticker.
			AddSticker((StickerData.Environment)Enum.Parse(typeof(StickerData.Environment), (string)sticker["environment"]), GetStickerData((string)sticker["stickerID"]),
				new Vector2(float.Parse(sticker["x"].ToString()), float.Parse(sticker["y"].ToString())), float.Parse(sticker["r"].ToString()), (sticker["flipV"].ToString() == "1"), (sticker["flipH"].ToString() == "1"), false);
		}

		// Puts back the screen's active state from before the stickers were added.
		StickerbookScreen.Instance.gameObject.SetActive(wasActive);
	}

	public override bool doUsePlayerPrefs { get { return false; } }
	
	protected override string GetSaveData()
	{
		JsonWriter writer = Extensions.BeginJson();
		
		writer.WritePropertyName("stickersOwned");
		writer.WriteArrayStart();
		// Output has the shape {"stickersOwned":[{"stickerID":id},...],"stickerPositions":[...]},
		// which is the shape Load reads.
		if (stickersOwned != null)
		{
			foreach (string id in stickersOwned)
			{
				writer.WriteObjectStart();
				writer.WriteValue("stickerID", id);
				writer.WriteObjectEnd();
			}
		}
		writer.WriteArrayEnd();
		
		writer.WritePropertyName("stickerPositions");
		writer.WriteArrayStart();
		if (stickersPlaced != null)
		{
			foreach (Sticker x in stickersPlaced)
			{
				// Null entries, including destroyed Unity objects, are logged and left out of the
				// save.
				if(x != null)
				{
					x.WriteJson(writer);
				}
				else
				{
					Debug.LogError("Null sticker in stickersPlaced");					
				}
			}
		}
		writer.WriteArrayEnd();
		
		string retValue = Extensions.EndJson();
		Debug.Log("StickerbookFacade: Saving [" + retValue + "]");
		return retValue;
	} 
	
	public override bool isGlobal
	{
		get
		{
			return true;
		}
	}
	
	public override string persistenceKey
	{
		get
		{
			return "stickers";
		}
	}
}
