// Stand-in for the MiniJSON plug-in (namespace MiniJSON, class Json), written from the game's callers and
// handed on to System.Text.Json. Deserialize gives Dictionary<string, object>, List<object>, long (whole
// numbers), double, bool, string or null, and null for text that is not JSON. Serialize writes dictionaries,
// lists and arrays, strings, numbers, bools and null as compact JSON; any other value is written as its
// ToString() text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Strings keep their characters; only quotes, backslashes and control characters are escaped.
		static readonly JsonSerializerOptions s_StringOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					string raw = e.GetRawText();
					if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string || value is char)
			{
				sb.Append(JsonSerializer.Serialize(value.ToString(), s_StringOptions));
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				bool first = true;
				sb.Append('{');
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					if (!first) sb.Append(',');
					Write(sb, entry.Key.ToString());
					sb.Append(':');
					Write(sb, entry.Value);
					first = false;
				}
				sb.Append('}');
			}
			else if (value is IEnumerable)
			{
				bool first = true;
				sb.Append('[');
				foreach (object item in (IEnumerable)value)
				{
					if (!first) sb.Append(',');
					Write(sb, item);
					first = false;
				}
				sb.Append(']');
			}
			else if (value is float)
			{
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (IsInteger(value) || value is decimal)
			{
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				Write(sb, value.ToString());
			}
		}

		static bool IsInteger(object value)
		{
			return value is int || value is uint || value is long || value is ulong
				|| value is short || value is ushort || value is byte || value is sbyte;
		}
	}
}
