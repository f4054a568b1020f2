/*
 * Stores the player's BGM volume, effect volume and language. It can be saved to and restored from
 * a string-keyed table, and pushed to the audio managers and localization through Apply.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>各種サウンド、動画、言語等の各種コンフィグ情報を扱うクラス</summary>
    public class Config
    {
        /// <summary>BGMの出力レベル</summary>
        public float bgmVolume = 0.5f;

        /// <summary>スキル音の出力レベル</summary>
        public float soundVolume = 0.5f;

        /// <summary>音声の表記方法</summary>
        public string language = Constants.Language.Japanese;


        private Config()
        { }


        /// <summary>
        /// Picks Japanese only when the system language is Japanese, and English for every other
        /// language.
        /// </summary>
        public static Config Create()
        {
            var config = new Config();
            if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                config.language = Constants.Language.Japanese;
            }
            else
            {
                config.language = Constants.Language.English;
            }
            return config;
        }

        public Dictionary<string, object> Serialzie()
        {
            var result = new Dictionary<string, object>();
            result.Add("bgmVolume", this.bgmVolume);
            result.Add("soundVolume", this.soundVolume);
            result.Add("language", this.language);
            return result;
        }

        /// <summary>
        /// Reads the same keys that Serialzie writes. Each current value is passed as the fallback
        /// for its key.
        /// </summary>
        public void Deserialize(Dictionary<string, object> json)
        {
            this.bgmVolume = json.TryGetValue("bgmVolume", this.bgmVolume);
            this.soundVolume = json.TryGetValue("soundVolume", this.soundVolume);
            this.language = json.TryGetValue("language", this.language);
        }

        /// <summary>
        /// Maps a 0 to 1 volume onto a logarithmic scale. Lerp clamps its input to [0,1], which
        /// gives v in [e^-8, 1], so the result lies between -80 and 0. For example, 0.5 gives v of
        /// about 0.5002, ln(v) of about -0.693, and a result of about -6.93.
        /// </summary>
        public void Apply()
        {
            var minVolume = Mathf.Exp(-8);
            var v = Mathf.Lerp(minVolume, 1f, this.bgmVolume);
            var dBbgm = Mathf.Log(v) * 10f;
            MusicManager.Instance.Volume = dBbgm;

            var sv = Mathf.Lerp(minVolume, 1f, this.soundVolume);
            var dBsound = Mathf.Log(sv) * 10f;

            SoundManager.Instance.Volume = dBsound;
            Localization.CurrentLanguage = this.language;
        }
    }
}
