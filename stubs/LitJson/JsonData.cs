// Replacement for LitJson (not served by NuGet): the members this game calls; parsing and writing are handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public enum JsonType { None, Object, Array, String, Int, Long, Double, Boolean }

	public class JsonData : IEnumerable
	{
		JsonType type;
		object val;

		public JsonData() { }
		public JsonData(bool v) => (type, val) = (JsonType.Boolean, v);
		public JsonData(double v) => (type, val) = (JsonType.Double, v);
		public JsonData(int v) => (type, val) = (JsonType.Int, v);
		public JsonData(long v) => (type, val) = (JsonType.Long, v);
		public JsonData(string v) => (type, val) = (JsonType.String, v);

		public static implicit operator JsonData(string v) => new JsonData(v);
		public static implicit operator JsonData(int v) => new JsonData(v);
		public static implicit operator JsonData(double v) => new JsonData(v);
		public static implicit operator JsonData(bool v) => new JsonData(v);
		public static implicit operator JsonData(long v) => new JsonData(v);

		/// <summary>
		/// A null JsonData casts to a null string here, while LitJson reads the type field first
		/// and throws NullReferenceException.
		/// </summary>
		public static explicit operator string(JsonData d) => d == null ? null : d.type == JsonType.String ? (string)d.val : throw Bad("a string");
		public static explicit operator bool(JsonData d) => d.val is bool b ? b : throw Bad("a boolean");
		public static explicit operator int(JsonData d) => d.val is int i ? i : d.val is long l && l == (int)l ? (int)l : throw Bad("an int");
		public static explicit operator long(JsonData d) => d.val is long l ? l : d.val is int i ? i : throw Bad("a long");
		public static explicit operator double(JsonData d) => d.val is double x ? x : d.val is int i ? i : d.val is long l ? l : throw Bad("a double");

		static InvalidCastException Bad(string what) => new InvalidCastException("Instance of JsonData doesn't hold " + what);

		public bool IsArray => type == JsonType.Array;
		public bool IsObject => type == JsonType.Object;
		public bool IsString => type == JsonType.String;
		public bool IsInt => type == JsonType.Int;
		public bool IsLong => type == JsonType.Long;
		public bool IsDouble => type == JsonType.Double;
		public bool IsBoolean => type == JsonType.Boolean;

		public JsonType GetJsonType() => type;

		public void SetJsonType(JsonType t)
		{
			if (type == t)
				return;
			type = t;
			val = t switch
			{
				JsonType.Object => new OrderedDictionary<string, JsonData>(),
				JsonType.Array => new List<JsonData>(),
				JsonType.Int => 0,
				JsonType.Long => 0L,
				JsonType.Double => 0.0,
				JsonType.Boolean => false,
				_ => null
			};
		}

		OrderedDictionary<string, JsonData> Dict()
		{
			if (type == JsonType.None)
				SetJsonType(JsonType.Object);
			return val as OrderedDictionary<string, JsonData> ?? throw new InvalidOperationException("Instance of JsonData is not a dictionary");
		}

		List<JsonData> List()
		{
			if (type == JsonType.None)
				SetJsonType(JsonType.Array);
			return val as List<JsonData> ?? throw new InvalidOperationException("Instance of JsonData is not a list");
		}

		public int Count => val is ICollection c ? c.Count : throw new InvalidOperationException("Instance of JsonData is not a collection");

		public JsonData this[string key]
		{
			get => Dict()[key];
			set => Dict()[key] = value;
		}

		public JsonData this[int i]
		{
			get => type == JsonType.Object ? Dict().GetAt(i).Value : List()[i];
			set
			{
				if (type == JsonType.Object)
					Dict().SetAt(i, value);
				else
					List()[i] = value;
			}
		}

		public int Add(object v)
		{
			var l = List();
			l.Add(v switch
			{
				null => null,
				JsonData j => j,
				bool b => new JsonData(b),
				double x => new JsonData(x),
				int i => new JsonData(i),
				long n => new JsonData(n),
				string s => new JsonData(s),
				_ => throw new ArgumentException("Unable to wrap " + v.GetType() + " with JsonData")
			});
			return l.Count - 1;
		}

		public bool Contains(string key) => val is OrderedDictionary<string, JsonData> o && o.ContainsKey(key);

		public ICollection<string> Keys => Dict().Keys;

		public IEnumerator GetEnumerator() => (type == JsonType.Object ? (IEnumerable)Dict().Values : List()).GetEnumerator();

		public string ToJson() => ToJson(false);

		public string ToJson(bool pretty)
		{
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, this);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static void Write(Utf8JsonWriter w, JsonData d)
		{
			switch (d?.val)
			{
				case OrderedDictionary<string, JsonData> o:
					w.WriteStartObject();
					foreach (var p in o)
					{
						w.WritePropertyName(p.Key);
						Write(w, p.Value);
					}
					w.WriteEndObject();
					break;
				case List<JsonData> a:
					w.WriteStartArray();
					foreach (var e in a)
						Write(w, e);
					w.WriteEndArray();
					break;
				case string s:
					w.WriteStringValue(s);
					break;
				case int i:
					w.WriteNumberValue(i);
					break;
				case long l:
					w.WriteNumberValue(l);
					break;
				case double x:
					using (var n = JsonDocument.Parse(Num(x)))
						n.RootElement.WriteTo(w);
					break;
				case bool b:
					w.WriteBooleanValue(b);
					break;
				default:
					w.WriteNullValue();
					break;
			}
		}

		internal static string Num(double x)
		{
			var s = x.ToString("R", CultureInfo.InvariantCulture);
			return s.Contains('.') || s.Contains('E') ? s : s + ".0";
		}

		/// <summary>
		/// Objects and arrays give their JSON text here, and an untyped instance gives an empty
		/// string. LitJson instead returns the fixed labels "JsonData object", "JsonData array" and
		/// "Uninitialized JsonData".
		/// </summary>
		public override string ToString() => type is JsonType.Object or JsonType.Array ? ToJson() : Convert.ToString(val, CultureInfo.InvariantCulture);
	}

	public static class JsonMapper
	{
		static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static JsonData ToObject(string json)
		{
			using var doc = JsonDocument.Parse(json, Options);
			return Read(doc.RootElement);
		}

		public static JsonData ToObject(JsonReader reader) => ToObject(reader.Json);

		static JsonData Read(JsonElement e)
		{
			var d = new JsonData();
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					d.SetJsonType(JsonType.Object);
					foreach (var p in e.EnumerateObject())
						d[p.Name] = Read(p.Value);
					return d;
				case JsonValueKind.Array:
					d.SetJsonType(JsonType.Array);
					foreach (var x in e.EnumerateArray())
						d.Add(Read(x));
					return d;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.TryGetInt32(out var i) ? new JsonData(i) : e.TryGetInt64(out var l) ? new JsonData(l) : new JsonData(e.GetDouble());
				case JsonValueKind.True:
				case JsonValueKind.False:
					return e.GetBoolean();
				default:
					return null;
			}
		}
	}

	public class JsonReader
	{
		internal readonly string Json;

		public JsonReader(string json) => Json = json;
	}

	/// <summary>
	/// This writer does no order checks. A value where a property name belongs, or a close of the
	/// wrong kind, is written as given, whereas LitJson's writer validates by default and throws
	/// JsonException.
	/// </summary>
	public class JsonWriter
	{
		readonly StringBuilder sb;
		readonly Stack<bool> first = new Stack<bool>();
		bool afterName;

		public JsonWriter() : this(new StringBuilder()) { }
		public JsonWriter(StringBuilder sb) => this.sb = sb;

		void Raw(string s)
		{
			if (afterName)
				afterName = false;
			else if (first.Count > 0)
			{
				if (!first.Pop())
					sb.Append(',');
				first.Push(false);
			}
			sb.Append(s);
		}

		void Open(string s)
		{
			Raw(s);
			first.Push(true);
		}

		void Close(char c)
		{
			first.Pop();
			sb.Append(c);
		}

		public void WriteObjectStart() => Open("{");
		public void WriteObjectEnd() => Close('}');
		public void WriteArrayStart() => Open("[");
		public void WriteArrayEnd() => Close(']');

		public void WritePropertyName(string name)
		{
			Write(name);
			sb.Append(':');
			afterName = true;
		}

		public void Write(string s) => Raw(s == null ? "null" : "\"" + JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping) + "\"");
		public void Write(int v) => Raw(v.ToString(CultureInfo.InvariantCulture));
		public void Write(long v) => Raw(v.ToString(CultureInfo.InvariantCulture));
		public void Write(double v) => Raw(JsonData.Num(v));
		public void Write(bool v) => Raw(v ? "true" : "false");

		public override string ToString() => sb.ToString();
	}
}
