/*
 * Reads and writes save slots as JSON files named after the slot number. Each file holds the
 * serialized game data as one JSON string, plus a small headline dictionary for showing previews.
 * Saved or loaded instances are cached per slot in a static map, so later Load calls return the
 * cached object without reading the file. Headline properties read their values from the stored
 * JSON and fall back to defaults when a key is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORVAVIA
{
    public class SaveData
    {
        public const int FileCount = 26;
        public static readonly int? AutoSaveSlot = null;

        SaveData()
        {
        }

        /// <summary>
        /// The game data is nested as an already-serialized string, so reading the headline does
        /// not require parsing it.
        /// </summary>
        public SaveData(GameData src)
        {
            OriginalJson = new Dictionary<string, object>();

            var gameData = MiniJSON.Json.Serialize(src.Serialize());
            var headline = new Dictionary<string, object>();
            OriginalJson["gameData"] = gameData;
            // This is stored before the property setters below run, because those setters write
            // through Headline, which looks the dictionary up in OriginalJson.
            OriginalJson["headline"] = headline;

            PlayTime = TimeSpan.FromSeconds(src.PlayTime);
            LastLog = src.PlayLog.Last;
            // Empty battle slots are skipped. Shell types are stored by enum name, and
            // BattleMembers parses them back.
            headline["slaves"] = src.BattleSlaves
                .Where(a=>a != null)
                .Select(a => (object)a.Shell.ShellType.ToString())
                .ToList();
            ClearedCount = src.ClearedCount;
        }

        private Dictionary<string, object> OriginalJson { get; set; }

        public void Save(int slot)
        {
            FileUtil.SaveJson(GetFileName(slot), OriginalJson);
            // Keeps the cache in step with the file just written.
            caches[slot] = this;
        }

        /// <summary>
        /// Checks slots 0 to 25 in order and stops at the first one that exists. Each Load it makes
        /// also fills the cache.
        /// </summary>
        public static bool Any
        {
            get
            {
                for (int i = 0; i < FileCount; i++)
                {
                    if (Load(i) != null)
                        return true;
                }
                return false;
            }
        }

        static Dictionary<int, SaveData> caches = new System.Collections.Generic.Dictionary<int, SaveData>();

        public static SaveData Load(int slot)
        {
            SaveData ret;
            if (caches.TryGetValue(slot, out ret))
            {
                if (ret != null)
                {
                    return ret;
                }
            }

            if (FileUtil.Exists(GetFileName(slot)))
            {
                ret = new SaveData();
				ret.OriginalJson = (Dictionary<string, object>)FileUtil.LoadJson (GetFileName (slot));
                caches[slot] = ret;
                return ret;
            }
            return null;
        }

        static string GetFileName(int slot)
        {
            // For example, slot 3 maps to 3.dat.
            return slot + ".dat";
        }

        /// <summary>
        /// ロード前にSaveデータから中身を見るための処理群
        /// </summary>
        private Dictionary<string, object> Headline
        {
            get
            {
                return OriginalJson.TryGetValue("headline", new Dictionary<string, object>());
            }
        }

        public TimeSpan PlayTime
        {
            get
            {
				// Play time is stored as seconds in a double, and a missing key gives zero.
				var sec = Headline.TryGetValue ("playTime", 0d);
                return TimeSpan.FromSeconds(sec);
            }
            private set
            {
                Headline["playTime"] = value.TotalSeconds;
            }
        }

        public string LastLog
        {
            get
            {
                return Headline.TryGetValue("lastLog", string.Empty);
            }
            private set
            {
                Headline["lastLog"] = value;
            }
        }

        public ShellType[] BattleMembers
        {
            get
            {
                return Headline.GetValue<List<object>>("slaves").Select(a => Convert.ToString(a)).Select(a => (ShellType)Enum.Parse(typeof(ShellType), a)).ToArray();
            }
        }

        public int ClearedCount
        {
            get
            {
                return Headline.TryGetValue("clearedCount", 0);
            }
            private set
            {
                Headline["clearedCount"] = value;
            }
        }

        public string GameDataJsonString
        {
            get
            {
                return OriginalJson.GetValue<string>("gameData");
            }
        }
    }
}
