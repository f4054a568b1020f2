using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Strings and flags kept across runs through PlayerPrefs. A flag is stored as 1 or 0.
	/// </summary>
	public static class Prefs
	{
		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public static string GetString(string key)
		{
			return PlayerPrefs.GetString(key);
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
		}

		public static void SetBool(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
