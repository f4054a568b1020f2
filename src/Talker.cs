/*
 * Describes a dialogue speaker as a ScriptableObject asset with a portrait sprite, a display name
 * and a facing direction. All three are set in the inspector and exposed read-only, and the
 * direction defaults to Left. LoadAsync creates a new TalkerLoader for each call and passes the
 * name and callback to it.
 */
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// メッセージウィンドウ上で話す人物
    /// </summary>
    public class Talker : ScriptableObject
    {
        public enum DirectionType
        {
            Left,
            Right,
        }

        [SerializeField]
        private Sprite image;

        [SerializeField]
        private string characterName;

        [SerializeField]
        private DirectionType direction = DirectionType.Left;

        /// <summary>
        /// 顔絵
        /// </summary>
        public Sprite Image
        {
            get { return this.image; }
        }

        /// <summary>
        /// キャラクター名
        /// </summary>
        public string CharacterName
        {
            get { return this.characterName; }
        }

        /// <summary>
        /// 表示状態での向き
        /// </summary>
        public DirectionType Direction
        {
            get { return this.direction; }
        }

        public static void LoadAsync(string name, System.Action<Talker> callback)
        {
            var loader = new TalkerLoader();
            loader.LoadAsync(name, callback);
        }
    }
}
