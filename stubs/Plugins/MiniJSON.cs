// Stand-in for MiniJSON: Json.Deserialize and Json.Serialize with MiniJSON's types, handed on to
// System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole
		/// numbers long, other numbers double. Invalid JSON gives null.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return ToObject(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					long l;
					if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		/// <summary>Dictionaries, lists, strings, numbers, bools and null; anything else as its string.</summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				JsonWriterOptions options = new JsonWriterOptions();
				options.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, options))
					Write(w, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null)
				w.WriteNullValue();
			else if (value is string)
				w.WriteStringValue((string)value);
			else if (value is bool)
				w.WriteBooleanValue((bool)value);
			else if (value is char)
				w.WriteStringValue(value.ToString());
			else if (value is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)value)
					Write(w, item);
				w.WriteEndArray();
			}
			else if (value is float || value is double)
			{
				double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				if (double.IsNaN(d) || double.IsInfinity(d))
					w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
				else if (value is float)
					w.WriteNumberValue((float)value);
				else
					w.WriteNumberValue(d);
			}
			else if (value is decimal)
				w.WriteNumberValue((decimal)value);
			else if (value is sbyte || value is byte || value is short || value is ushort
				|| value is int || value is uint || value is long)
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (value is ulong)
				w.WriteNumberValue((ulong)value);
			else
				w.WriteStringValue(value.ToString());
		}
	}
}
