/*
 * Cycles a Text through a set of strings, showing each for duration seconds of game time, or shows
 * defaultText when no strings are set. Set applies the new strings immediately instead of waiting
 * for the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    [RequireComponent(typeof(Text))]
	public class MultiFrameLabel : MonoBehaviour
	{
        private Text text;
        private Text Text {
            get { return text ?? (text = GetComponent<Text>()); }
        }

        public void Set(params string[] texts) {
            this.texts = texts;
            Update();
        }

        private string[] texts;
        public float duration;
        public string defaultText;

        private void Update()
        {
            if (texts != null && texts.Length > 0) {
                // Uses time since startup, not since Set. Example: duration 0.5, three strings and
                // time 1.7 give floor(3.4) = 3, and 3 mod 3 = 0, the first string.
                int index = Mathf.FloorToInt(ElapsedTime / duration) % texts.Length;
                Text.text = texts[index];
            } else {
                Text.text = defaultText;
            }
        }

        private float ElapsedTime {
            get { return Time.time; }
        }
	}
}
