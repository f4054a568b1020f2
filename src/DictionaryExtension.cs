using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


namespace TORVAVIA
{
	/// <summary>
	/// Typed reads from the object dictionaries that MiniJSON, the map properties and the state
	/// arguments hold.
	/// </summary>
	public static class DictionaryExtension
	{
		/// <summary>
		/// The value at key as T; the key must be there.
		/// </summary>
		public static T GetValue<T>(this Dictionary<string, object> dict, string key)
		{
			return ConvertTo<T>(dict[key]);
		}


		/// <summary>
		/// The value at key as TValue, or defaultValue when the key is missing or holds null.
		/// </summary>
		public static TValue TryGetValue<TKey, TValue>(this Dictionary<TKey, object> dict, TKey key, TValue defaultValue)
		{
			object value;
			if (!dict.TryGetValue(key, out value) || value == null) return defaultValue;
			return ConvertTo<TValue>(value);
		}


		/// <summary>
		/// Numbers (MiniJSON's long and double) convert to any number type, enums come from their
		/// names or numbers, Color and Color32 into each other, and anything already of type T
		/// (lists, dictionaries, strings) as it is.
		/// </summary>
		private static T ConvertTo<T>(object value)
		{
			if (value == null) return default(T);
			if (value is T) return (T)value;

			var type = typeof(T);
			if (type.IsEnum)
			{
				var name = value as string;
				if (name != null) return (T)Enum.Parse(type, name);
				return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(Color) && value is Color32)
			{
				return (T)(object)(Color)(Color32)value;
			}
			if (type == typeof(Color32) && value is Color)
			{
				return (T)(object)(Color32)(Color)value;
			}
			return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
