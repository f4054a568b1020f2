// Stand-in for UnityEngine's PlayerPrefs: ints, floats and strings kept in PlayerPrefs.json in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		// Read from the file on first use; each key holds an int, a float or a string.
		static Dictionary<string, object> s_Values;

		static Dictionary<string, object> values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = Read();
				}
				return s_Values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value ?? "";
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		// A key set with another type reads as the default, as in Unity.
		public static int GetInt(string key, int defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
		}

		public static void DeleteAll()
		{
			values.Clear();
		}

		// Writes {"ints": {...}, "floats": {...}, "strings": {...}}; nothing to write if the prefs were never used.
		public static void Save()
		{
			if (s_Values == null)
			{
				return;
			}
			using (var stream = File.Create(FilePath))
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				writer.WriteStartObject();
				WriteSection<int>(writer, "ints", (w, k, v) => w.WriteNumber(k, v));
				WriteSection<float>(writer, "floats", (w, k, v) => w.WriteNumber(k, v));
				WriteSection<string>(writer, "strings", (w, k, v) => w.WriteString(k, v));
				writer.WriteEndObject();
			}
		}

		static void WriteSection<T>(Utf8JsonWriter writer, string section, Action<Utf8JsonWriter, string, T> write)
		{
			writer.WriteStartObject(section);
			foreach (var pair in s_Values)
			{
				if (pair.Value is T)
				{
					write(writer, pair.Key, (T)pair.Value);
				}
			}
			writer.WriteEndObject();
		}

		static Dictionary<string, object> Read()
		{
			var result = new Dictionary<string, object>();
			var path = FilePath;
			if (!File.Exists(path))
			{
				return result;
			}
			try
			{
				using (var document = JsonDocument.Parse(File.ReadAllText(path)))
				{
					var root = document.RootElement;
					JsonElement section;
					if (root.TryGetProperty("ints", out section))
					{
						foreach (var p in section.EnumerateObject())
						{
							result[p.Name] = p.Value.GetInt32();
						}
					}
					if (root.TryGetProperty("floats", out section))
					{
						foreach (var p in section.EnumerateObject())
						{
							result[p.Name] = p.Value.GetSingle();
						}
					}
					if (root.TryGetProperty("strings", out section))
					{
						foreach (var p in section.EnumerateObject())
						{
							result[p.Name] = p.Value.GetString();
						}
					}
				}
			}
			catch (Exception e)
			{
				// A prefs file that fails to parse, or has an int section value that isn't an int,
				// gives no keys at all here, with only a warning; Unity keeps prefs in platform
				// storage instead of this file.
				Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
				result.Clear();
			}
			return result;
		}

		// Forgets the values in memory; the next use reads the file again.
		internal static void Reset()
		{
			s_Values = null;
		}
	}
}
