using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Highwire.Ed.Json
{
	public static class Extensions
	{
		private static JsonWriter _writer;

		/// <summary>
		/// The value under the key, or null when the data is null, not an object or has no such key.
		/// </summary>
		public static JsonData TryGet(this JsonData data, string key)
		{
			return data != null && data.IsObject && data.Contains(key) ? data[key] : null;
		}

		public static JsonData LoadJson(this string json)
		{
			return JsonMapper.ToObject(json);
		}

		public static void EnumerateDictionary<K, V>(this Dictionary<K, V> dictionary, Action<K, V> action)
		{
			foreach (KeyValuePair<K, V> pair in dictionary)
			{
				action(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Starts a JSON object; EndJson closes it and gives its text.
		/// </summary>
		public static JsonWriter BeginJson()
		{
			_writer = new JsonWriter();
			_writer.WriteObjectStart();
			return _writer;
		}

		public static string EndJson()
		{
			_writer.WriteObjectEnd();
			return _writer.ToString();
		}

		public static void WriteValue(this JsonWriter writer, string key, object value)
		{
			writer.WritePropertyName(key);
			if (value is int) writer.Write((int)value);
			else if (value is double || value is float) writer.Write(Convert.ToDouble(value));
			else if (value is bool) writer.Write((bool)value);
			else writer.Write(value == null ? null : value.ToString());
		}
	}

	/// <summary>
	/// The game's JSON data, read once each from the Resources folder (e.g. "config").
	/// </summary>
	public static class JsonLoader
	{
		private static Dictionary<string, JsonData> _data = new Dictionary<string, JsonData>();

		public static JsonData data(string name)
		{
			if (!_data.ContainsKey(name))
			{
				TextAsset asset = Resources.Load(name) as TextAsset;
				_data[name] = asset == null ? null : JsonMapper.ToObject(asset.text);
			}
			return _data[name];
		}
	}
}
