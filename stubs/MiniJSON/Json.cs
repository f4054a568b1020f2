// Stand-in for MiniJSON's Json: JSON text to and from Dictionary<string, object>, List<object>, long, double, string, bool and null; parsing is handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integers long,
		/// other numbers double. Gives null for null or invalid JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				var dictionary = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					dictionary[property.Name] = ToObject(property.Value);
				}
				return dictionary;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				string raw = element.GetRawText();
				long integer;
				// A number with no '.', 'e' or 'E' that fits a long comes out as a long, and
				// anything else as a double, so "1e3" gives 1000.0 here. MiniJSON itself reads
				// every number without a '.' as a long.
				if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && element.TryGetInt64(out integer))
				{
					return integer;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>
		/// Writes strings, bools, numbers (enums as their numbers), IDictionary (keys as text),
		/// IList and other IEnumerables as arrays, and null. Anything else is written as its
		/// ToString() text.
		/// </summary>
		public static string Serialize(object obj)
		{
			var builder = new StringBuilder();
			Write(builder, obj);
			return builder.ToString();
		}

		private static void Write(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				WriteString(builder, (string)value);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is char)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is Enum)
			{
				// An enum is written as its underlying number, for example 2 rather than "Two".
				// MiniJSON writes an enum as its name in quotes, from ToString().
				object number = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
				builder.Append(((IFormattable)number).ToString(null, CultureInfo.InvariantCulture));
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is decimal)
			{
				builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is sbyte || value is byte || value is short || value is ushort
				|| value is int || value is uint || value is long || value is ulong)
			{
				builder.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				var dictionary = (IDictionary)value;
				builder.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dictionary)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
					builder.Append(':');
					Write(builder, entry.Value);
				}
				builder.Append('}');
			}
			else if (value is IEnumerable)
			{
				builder.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					Write(builder, item);
				}
				builder.Append(']');
			}
			else
			{
				WriteString(builder, value.ToString());
			}
		}

		private static void WriteString(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
				case '"':
					builder.Append("\\\"");
					break;
				case '\\':
					builder.Append("\\\\");
					break;
				case '\b':
					builder.Append("\\b");
					break;
				case '\f':
					builder.Append("\\f");
					break;
				case '\n':
					builder.Append("\\n");
					break;
				case '\r':
					builder.Append("\\r");
					break;
				case '\t':
					builder.Append("\\t");
					break;
				default:
					if (c < ' ')
					{
						builder.Append("\\u");
						builder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
					}
					else
					{
						builder.Append(c);
					}
					break;
				}
			}
			builder.Append('"');
		}
	}
}
