using System;
using LitJson;
using UnityEngine;

namespace Highwire.FlowUtil
{
	public static class Utils
	{
		public static void DestroyGameObject(GameObject gameObject)
		{
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}

		public static void ForAllChildren(GameObject gameObject, Action<GameObject> action, bool recursive)
		{
			foreach (Transform child in gameObject.transform)
			{
				action(child.gameObject);
				if (recursive)
				{
					ForAllChildren(child.gameObject, action, true);
				}
			}
		}

		/// <summary>
		/// Whether the object is parent itself or lies under it (anywhere below, or right below when not recursive).
		/// </summary>
		public static bool IsChildOf(this GameObject gameObject, GameObject parent, bool recursive)
		{
			for (Transform t = gameObject.transform; t != null; t = t.parent)
			{
				if (t == parent.transform)
				{
					return true;
				}
				if (!recursive && t != gameObject.transform)
				{
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Wraps the value round into min..max, both included.
		/// </summary>
		public static int Wrap(int value, int min, int max)
		{
			int range = max - min + 1;
			return min + ((value - min) % range + range) % range;
		}

		public static float Wrap(float value, float min, float max)
		{
			float range = max - min;
			return min + ((value - min) % range + range) % range;
		}

		/// <summary>
		/// Reads the value under the key, when there is one, into value.
		/// </summary>
		public static bool tryParseJson<T>(string key, ref T value, JsonData data)
		{
			JsonData item = data.TryGet(key);
			if (item == null)
			{
				return false;
			}
			value = (T)Convert.ChangeType(item.ToString(), typeof(T));
			return true;
		}
	}
}
