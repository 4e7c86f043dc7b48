using UnityEngine;

namespace YOWAPP_AssetLoaders
{
	/// <summary>
	/// Loads a level (a scene) when asked, or when signalled, and once it is loaded signals its receiver.
	/// </summary>
	public class SceneLoader : MonoBehaviour
	{
		public string levelName = string.Empty;
		public bool assetbundle;
		public GameObject signalReceiver;
		private bool _loading;
		private bool _loaded;

		public bool AttemptLoadLevel()
		{
			// Returns false for an empty name or while a load is pending, so repeated signals
			// queue only one load.
			if (string.IsNullOrEmpty(levelName) || _loading)
			{
				return false;
			}
			Debug.Log("SceneLoader: loading level [" + levelName + "]" + (assetbundle ? " from its asset bundle" : ""));
			_loading = true;
			return true;
		}

		void OnSignal()
		{
			AttemptLoadLevel();
		}

		void Update()
		{
			// This is checked before loading, so the receiver gets OnSignal on the Update after
			// LoadLevel is called.
			if (_loaded)
			{
				_loaded = false;
				if (signalReceiver != null)
				{
					signalReceiver.SendMessage("OnSignal");
				}
			}
			if (_loading)
			{
				_loading = false;
				// The assetbundle flag only changes the log text.
				Application.LoadLevel(levelName);
				_loaded = true;
			}
		}
	}
}
