using System;

namespace TORVAVIA
{
	/// <summary>
	/// Texts in the current language from Localizations.Table.
	/// </summary>
	public static class Localization
	{
		/// <summary>
		/// "jpn" or "eng"; Config.Apply sets it.
		/// </summary>
		public static string CurrentLanguage { get; set; } = "jpn";

		/// <summary>
		/// Raised by ForceRefresh, for views that hold texts by key.
		/// </summary>
		public static event Action Refreshed;

		/// <summary>
		/// The text for the key (the key itself when there is none), with each placeholder of the
		/// pairs (placeholder, value) replaced by its value.
		/// </summary>
		public static string Get(string key, params string[] replacements)
		{
			var text = Localizations.Table.Instance.Get(CurrentLanguage, key);
			for (int i = 0; i + 1 < replacements.Length; i += 2)
			{
				text = text.Replace(replacements[i], replacements[i + 1]);
			}
			return text;
		}

		/// <summary>
		/// Texts set from code are read again when their views refresh; this tells the views that
		/// hold texts by key to apply the current language now.
		/// </summary>
		public static void ForceRefresh()
		{
			if (Refreshed != null) Refreshed();
		}
	}
}
