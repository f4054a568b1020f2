/*
 * Lazily loads a single shared table mapping each character key to an integer vertical position.
 * The table is read from the JSON text resource named FaceLayout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
    public sealed class FaceLayout
    {
        private static FaceLayout instance;

        /// <summary>インスタンスを取得します</summary>
        public static FaceLayout Instance
        {
            get
            {
                if (instance == null) { instance = new FaceLayout(); }
                return instance;
            }
        }

        /// <summary>各キャラのポートレートデータを取得します</summary>
        public Dictionary<string, int> VerticalPositions { get; private set; }

        /// <summary>
        /// Needs the resource to exist and to hold a JSON object at the top level. Each value is
        /// converted to int with Convert.ToInt32.
        /// </summary>
        private FaceLayout()
        {
            var text = Resources.Load<TextAsset>("FaceLayout").text;
            var json = (Dictionary<string, object>)MiniJSON.Json.Deserialize(text);

            this.VerticalPositions = new Dictionary<string, int>(json.Count);
            foreach (var kvp in json)
            {
                this.VerticalPositions.Add(kvp.Key, System.Convert.ToInt32(kvp.Value));
            }
        }
    }
}
