/*
 * Keeps one AvatarInfo for the current player, saves it under "avatar", reloads it from JSON, and
 * spawns or releases its game object. init must run first, because the info is created only there.
 * getBlankAvatar is the hook a subclass overrides so that new and copied infos are of its own
 * type.
 */
using LitJson;
using UnityEngine;

public enum AvatarPropertyType
{
	STRING,
	COLOUR,
	INT,
	FLOAT,
	BOOL
}

namespace YOWAPP_AvatarLoading
{
	/// <summary>
	/// Holds the current player's avatar: its properties (saved under "avatar") and the game object built from them.
	/// </summary>
	public class AvatarFacade : PersistentBehaviour
	{
		protected static AvatarFacade _instance;
		protected AvatarInfo _currentUsersAvatar;

		public static AvatarFacade Instance
		{
			get { return _instance; }
		}

		public override string persistenceKey
		{
			get { return "avatar"; }
		}

		public virtual void init()
		{
			_currentUsersAvatar = getBlankAvatar();
			_currentUsersAvatar.setPropertiesToDefaults();
		}

		protected virtual AvatarInfo getBlankAvatar()
		{
			return new AvatarInfo();
		}

		protected override string GetSaveData()
		{
			return _currentUsersAvatar.save();
		}

		public override void Load(JsonData data)
		{
			// Null data leaves the defaults that init set.
			if (data != null)
			{
				_currentUsersAvatar.loadFromJSONData(data);
			}
		}

		public bool doesCurretPlayersAvatarHaveAnActiveInstance
		{
			get { return _currentUsersAvatar.activeInstance != null; }
		}

		public GameObject getCurrentPlayersAvatarGameObject()
		{
			return doesCurretPlayersAvatarHaveAnActiveInstance ? _currentUsersAvatar.activeInstance : getCurrentPlayersAvatarGameObject(Vector3.zero, Quaternion.identity);
		}

		public GameObject getCurrentPlayersAvatarGameObject(Vector3 position, Quaternion rotation)
		{
			// Releases any earlier instance before spawning a new one at the given position and
			// rotation.
			releaseCurrentPlayersAvatar();
			return _currentUsersAvatar.spawnGameObject(position, rotation);
		}

		public void releaseCurrentPlayersAvatar()
		{
			_currentUsersAvatar.releaseGameObject();
		}

		public AvatarInfo getCurrentPlayersAvatarInfo()
		{
			return _currentUsersAvatar;
		}

		public AvatarInfo getCopyOfCurrentPlayersAvatarInfo()
		{
			AvatarInfo copy = getBlankAvatar();
			copy.clone(_currentUsersAvatar);
			return copy;
		}

		public void setCurrentPlayersAvatarInfo(AvatarInfo avatar)
		{
			// Cloning into the held object, rather than replacing it, keeps references from
			// getCurrentPlayersAvatarInfo current. Passing that same object skips the clone but
			// still marks the data for saving.
			if (avatar != _currentUsersAvatar)
			{
				_currentUsersAvatar.clone(avatar);
			}
			markedForSave = true;
		}
	}
}
