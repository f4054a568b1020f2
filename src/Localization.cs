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
		public static string CurrentLanguage { get; set; } = Constants.Language.Japanese;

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
		/// Views read their texts through Get when they show, so a change of language takes effect
		/// the next time each one shows; no view in this build holds texts to be refreshed at once.
		/// </summary>
		public static void ForceRefresh()
		{
		}
	}
}
