/*
 * Holds localized strings as a dictionary from language to a dictionary from key to text, and
 * exposes them through a static Instance set in Awake. Start fills the dictionary from the
 * inspector array languageKeyWords, which it reads as consecutive triples of language, key and
 * text. Get falls back to the key itself, and Get and HasLanguage need Start to have run first.
 * Parse builds the same language-first shape from JSON texts that map each key to an object of
 * per-language texts.
 */
using MiniJSON;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace TORVAVIA.Localizations
{
    /// <summary>
    /// ゲーム内で使われる言語情報が入っているのだぜ
    /// </summary>
    public class Table : MonoBehaviour
    {
        /// <summary>
        /// インスタンスなのだ
        /// </summary>
        public static Table Instance { get; private set; }

        private static readonly string[] Filenames = new[] {
            "Localization.json",
            "LocalizationAbility.json",
            "LocalizationArticle.json",
            "LocalizationJob.json",
            "LocalizationCharacter.json",
            "LocalizationScript.json",
            "LocalizationDemo.json",
            "LocalizationUnit.json",
            "LocalizationElement.json"
        };

        /// <summary>
        /// Maps language to key to text; it is null until Start assigns it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> records;

        /// <summary>
        /// The array is read in triples: {"en", "title", "Hello", "fr", "title", "Bonjour"} gives
        /// records["en"]["title"] = "Hello". A trailing one or two entries are ignored: length 7
        /// gives 7 / 3 = 2 triples.
        /// </summary>
        [SerializeField] private string[] languageKeyWords;

        /// <summary>
        /// ゲーム開始時の初期化
        /// </summary>
        private void Awake()
        {
            // Each Awake overwrites Instance, so the table that woke last is the one used.
            Instance = this;
        }

        /// <summary>
        /// ゲーム開始時にインスペクタで設定した言語データを読み込むのだ
        /// </summary>
        private void Start()
        {
            records = new Dictionary<string, Dictionary<string, string>>();
            for (int i = 0, count = this.languageKeyWords.Length / 3; i < count; i++)
            {
                string languageKey = this.languageKeyWords[i * 3];
                string key = this.languageKeyWords[i * 3 + 1];
                string value = this.languageKeyWords[i * 3 + 2];
                Dictionary<string, string> valueTable;
                if (!records.TryGetValue(languageKey, out valueTable))
                {
                    valueTable = new Dictionary<string, string>();
                    records.Add(languageKey, valueTable);
                }
                // Dictionary.Add throws on a repeated key, so a second triple with the same
                // language and key stops Start at that entry.
                valueTable.Add(key, value);
            }
        }

        /// <summary>
        /// テキストの解析行うのだ
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> Parse(List<string> jsonStrings)
        {
            var result = new Dictionary<string, Dictionary<string, string>>();
            foreach (var jsonString in jsonStrings)
            {
                // JSONのファイルからコメント行を除去
                var jsonLines = jsonString.Split('\n');
                var sb = new StringBuilder();
                foreach (var jsonLine in jsonLines)
                {
                    // Only whole lines whose trimmed text starts with // are dropped; text after
                    // JSON on the same line is kept. The '\r' left by Split is still passed on as
                    // whitespace.
                    if (jsonLine.Trim().StartsWith("//")) continue;

                    sb.AppendLine(jsonLine);
                }
                var json = sb.ToString();

                // The casts assume the top level is a JSON object whose values are objects with
                // string values; any other shape throws an InvalidCastException.
                var jsonData = (Dictionary<string, object>)Json.Deserialize(json);
                foreach (var kvp in jsonData)
                {
                    var key = kvp.Key;
                    // This turns the key-first JSON around: {"title": {"en": "Hello", "fr":
                    // "Bonjour"}} yields result["en"]["title"] = "Hello" and result["fr"]["title"]
                    // = "Bonjour".
                    var values = (Dictionary<string, object>)kvp.Value;
                    foreach (var v in values)
                    {
                        var language = v.Key;
                        var value = (string)v.Value;
                        Dictionary<string, string> valueTable;
                        if (!result.TryGetValue(language, out valueTable))
                        {
                            valueTable = new Dictionary<string, string>();
                            result.Add(language, valueTable);
                        }
                        // The same key for the same language in two JSON texts throws here,
                        // because Add rejects duplicates.
                        valueTable.Add(key, value);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 指定した言語とキーに対応する文字列を取得するのだ 見つからなければキーを返すのだ
        /// </summary>
        /// <param name="language">言語</param>
        /// <param name="key">キー</param>
        /// <returns>文字列</returns>
        public string Get(string language, string key)
        {
            string value = null;
            Dictionary<string, string> table;
            if (records.TryGetValue(language, out table))
            {
                table.TryGetValue(key, out value);
            }
            // A missing language or key returns the key itself: Get("de", "title") with no "de"
            // table gives "title".
            return value ?? key;
        }

        /// <summary>
        /// 指定した言語があるか調べるのだ
        /// </summary>
        /// <param name="language">言語</param>
        /// <returns>あればtrue</returns>
        public bool HasLanguage(string language)
        {
            // records is null before Start runs, so calling this earlier throws.
            return this.records.ContainsKey(language);
        }

        private static string GetFilePath(string filename)
        {
            // Path.Combine joins the name under Unity's streaming assets folder, for example
            // streamingAssetsPath plus "Localization.json".
            return Path.Combine(Application.streamingAssetsPath, filename);
        }
    }
}
