/*
 * Exposes game-wide settings persisted through Prefs: a Config object kept as a JSON string, and
 * three flags that record which explanations have been shown. Config is built on first access from
 * Config.Create, then overwritten by any stored JSON. Changes to Config persist only when
 * SaveConfig is called, whereas each flag setter saves immediately.
 */
using System.Collections.Generic;

namespace TORVAVIA
{
    /// <summary>
    /// ゲームシステムが保存しておくデータ
    /// </summary>
    public sealed class SystemData
    {
        public SystemData()
        {
        }

        /// <summary>
        /// Changing any of these key strings leaves previously stored values unread.
        /// </summary>
        static class PrefsKey
        {
            public const string Config = "config";
            public const string ExplainedLowAttackPenalty = "systemData.1";
            public const string ExplainedAbilityTree = "systemData.2";
            public const string ExplainedSoulCrystal = "systemData.4";
        }

        static Config config;

        public static Config Config
        {
            get
            {
                if (config == null)
                {
                    config = Config.Create();
                    if (Prefs.HasKey(PrefsKey.Config))
                    {
                        var str = Prefs.GetString(PrefsKey.Config);
                        var dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(str);
                        config.Deserialize(dict);
                    }
                }
                return config;
            }
            // Replaces the cached instance without saving it.
            set { config = value; }
        }

        public static void SaveConfig()
        {
            // Serializes whatever Config currently returns, loading it first if it has not been
            // loaded yet.
            var str = MiniJSON.Json.Serialize(Config.Serialzie());
            Prefs.SetString(PrefsKey.Config, str);
            Prefs.Save();
        }

        /// <summary>
        /// 攻撃力低下を説明済みのフラグ
        /// </summary>
        public static bool ExplainedLowAttackPenalty
        {
            get
            {
                return Prefs.GetBool(PrefsKey.ExplainedLowAttackPenalty, false);
            }
            set
            {
                Prefs.SetBool(PrefsKey.ExplainedLowAttackPenalty, value);
                Prefs.Save();
            }
        }

        public static bool ExplainedAbilityTree
        {
            get
            {
                return Prefs.GetBool(PrefsKey.ExplainedAbilityTree, false);
            }
            set
            {
                Prefs.SetBool(PrefsKey.ExplainedAbilityTree, value);
                Prefs.Save();
            }
        }

        public static bool ExplainedSoulCrystal
        {
            get
            {
                return Prefs.GetBool(PrefsKey.ExplainedSoulCrystal, false);
            }
            set
            {
                Prefs.SetBool(PrefsKey.ExplainedSoulCrystal, value);
                Prefs.Save();
            }
        }
    }
}
