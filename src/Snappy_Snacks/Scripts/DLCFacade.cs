/*
 * Fetches downloadable content over WWW from addresses built on the config's "dlcURL", keeping
 * every request in a list that can be searched by type and name. downloadAsset saves one file
 * under the device's persistent data folder and reports the outcome by callback. The Yowie
 * subclass fetches the whole config list, waits for each in order, hands each data list to its
 * facade and tracks completion in a bit mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

namespace FennoLio
{
	public enum AssetType
	{
		DATA,
		TEXTURE_ATLAS,
		TEXTURE_ATLAS_TEXTURE,
		VIDEO
	}

	public class DLCAsset
	{
		public string requestName;
		public AssetType type;
		public WWW www;

		public bool hasBeenDownloaded
		{
			get { return www != null && www.isDone && www.error == null; }
		}
	}

	public class DownloadRequest
	{
		public string requestName;
		public string localFilePath;
	}

	/// <summary>
	/// The game's downloadable content: the assets the config's "dlc" list names, fetched through WWW from the
	/// "dlcURL" address (relative to the game's data folder when it names no scheme).
	/// </summary>
	public class DLCFacade : MonoBehaviour
	{
		public static DLCFacade Instance { get; private set; }
		public static bool DO_DEBUG;

		protected List<DLCAsset> _assets = new List<DLCAsset>();

		protected virtual void Awake()
		{
			Instance = this;
		}

		protected static string Address(string name)
		{
			string url = (string)JsonLoader.data("config")["dlcURL"] + name;
			// A URL with no scheme is taken as a path under Application.dataPath and turned into
			// an absolute file URI.
			return url.Contains("://") ? url : new Uri(Path.Combine(Application.dataPath, url)).AbsoluteUri;
		}

		protected DLCAsset Fetch(string name, AssetType type, string file)
		{
			// The request starts at once and is listed before it finishes, so GetAsset can return
			// one still in flight, while GetAssetsOfType lists only finished, error-free ones.
			DLCAsset asset = new DLCAsset { requestName = name, type = type, www = new WWW(Address(file)) };
			_assets.Add(asset);
			return asset;
		}

		public DLCAsset[] GetAssetsOfType(AssetType type)
		{
			return _assets.Where(a => a.type == type && a.hasBeenDownloaded).ToArray();
		}

		public DLCAsset GetAsset(AssetType type, string requestName)
		{
			return _assets.FirstOrDefault(a => a.type == type && a.requestName == requestName);
		}

		/// <summary>
		/// Downloads the asset into the game's data on this device, then hands on where it was put.
		/// </summary>
		public void downloadAsset(string url, AssetType type, Action<DownloadRequest> onSuccess, Action<DownloadRequest> onFail)
		{
			StartCoroutine(Download(Fetch(url, type, url), onSuccess, onFail));
		}

		private IEnumerator Download(DLCAsset asset, Action<DownloadRequest> onSuccess, Action<DownloadRequest> onFail)
		{
			yield return asset.www;
			DownloadRequest request = new DownloadRequest { requestName = asset.requestName };
			if (!asset.hasBeenDownloaded)
			{
				onFail(request);
				yield break;
			}
			// Only the file name is kept, so two URLs ending in the same name write to the same
			// file.
			request.localFilePath = Path.Combine(Application.persistentDataPath, "DLC", Path.GetFileName(asset.requestName));
			Directory.CreateDirectory(Path.GetDirectoryName(request.localFilePath));
			File.WriteAllBytes(request.localFilePath, asset.www.bytes);
			onSuccess(request);
		}
	}

	/// <summary>
	/// Yowie world's content: hands each data list to its facade (its images addressed like the content) and
	/// sets its load flag; when every flag is set, all the content has loaded. A download that fails is fatal.
	/// </summary>
	public class DLCFacade_YOWAPP : DLCFacade
	{
		/// <summary>
		/// Six bits, 1 through 32. The five data lists below set 1, 2, 4, 8 and 16, making 31, so
		/// completion also needs bit 32 passed to SetAndCheckLoadFlag by another caller.
		/// </summary>
		private const uint ALL_LOADED = 63u;

		public Action _onAllDLCLoadingComplete;
		public Action _onFatalError;
		private uint _loadFlags;

		IEnumerator Start()
		{
			JsonData list = JsonLoader.data("config")["dlc"];
			for (int i = 0; i < list.Count; i++)
			{
				Fetch((string)list[i]["name"], (AssetType)Enum.Parse(typeof(AssetType), (string)list[i]["type"]), (string)list[i]["file"]);
			}
			// Downloads run side by side but are awaited in list order; the first failure reports
			// a fatal error and ends the processing, atlas creation included.
			foreach (DLCAsset asset in _assets.ToArray())
			{
				yield return asset.www;
				if (!asset.hasBeenDownloaded)
				{
					Debug.LogError("DLCFacade: could not download " + asset.requestName + ": " + asset.www.error);
					if (_onFatalError != null)
					{
						_onFatalError();
					}
					yield break;
				}
				if (asset.type == AssetType.DATA)
				{
					OnDataLoaded(asset.requestName, JsonMapper.ToObject(asset.www.text));
				}
			}
			Facades<StickerFacade>.Instance.CreateAtlases();
		}

		private void OnDataLoaded(string requestName, JsonData data)
		{
			JsonData list = data.TryGet(requestName);
			for (int i = 0; list != null && list.IsArray && i < list.Count; i++)
			{
				JsonData image = list[i].TryGet("imageURL");
				// Relative image addresses are rewritten to full ones by the same rule as the
				// content, before the facade sees the data.
				if (image != null && (string)image != "" && !((string)image).Contains("://"))
				{
					list[i]["imageURL"] = Address((string)image);
				}
			}
			switch (requestName)
			{
				case "stickers": Facades<StickerFacade>.Instance.CreateStickerDatasFromDLC(data); SetAndCheckLoadFlag(1u); break;
				case "quiz": QuizFacade.Instance.OnQuizDataLoaded(data); SetAndCheckLoadFlag(2u); break;
				case "news": NewsFacade.Instance.OnDataLoaded(data); SetAndCheckLoadFlag(4u); break;
				case "partners": PartnersFacade.Instance.OnDataLoaded(data); SetAndCheckLoadFlag(8u); break;
				case "codes": UnlockCodes.Instance.OnCodeDataLoaded(data); SetAndCheckLoadFlag(16u); break;
			}
		}

		public void SetAndCheckLoadFlag(uint flag)
		{
			_loadFlags |= flag;
			// The callback fires on every call that leaves all bits set, so a repeated flag fires
			// it again.
			if (_loadFlags == ALL_LOADED && _onAllDLCLoadingComplete != null)
			{
				_onAllDLCLoadingComplete();
			}
		}
	}
}
