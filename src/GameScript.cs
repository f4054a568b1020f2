/*
 * Base class for scripted scenes. It wraps the platform's talk system and letter box in coroutine
 * helpers that a script can yield on.
 */
namespace TORVAVIA
{
    using System;
    using System.Collections;
    using UnityEngine;

    public abstract class GameScript : ScriptSystem
    {
        protected GameScript()
        {
        }

        protected TalkSystem TalkSystem
        {
            get
            {
                return ScriptPlatform.TalkSystem;
            }
        }

        protected IEnumerator Talk(int index, TalkerType talker, string message, bool vibrate = false)
        {
            return this.Talk(index, talker.ToString(), message, vibrate);
        }

        /// <summary>
        /// Coroutine that loads the talker's assets when a name is given and waits one frame at a
        /// time for the load callback. It then shows the message and yields until the talk system
        /// reports that it has finished. An empty or null name shows the message with a null
        /// talker.
        /// </summary>
        protected IEnumerator Talk(int index, string characterName, string message, bool vibrate = false)
        {
            Talker talker = null;
            if (!string.IsNullOrEmpty(characterName))
            {
                bool loading = true;
                Talker.LoadAsync(characterName, delegate (Talker a) {
                    talker = a;
                    loading = false;
                });
                while (loading)
                {
                    yield return null;
                }
            }
            bool finished = false;
            // The "\n" sequences are converted to the platform newline before display.
            ScriptPlatform.TalkSystem.Talk(index, talker, message.Replace("\n", Environment.NewLine), vibrate, delegate {
                finished = true;
            });
            while (!finished)
            {
                yield return null;
            }
        }

        protected void HideTalkSystem()
        {
            this.TalkSystem.gameObject.SetActive(false);
        }

        protected void HideTalkImage(int index)
        {
            this.TalkSystem.HideTalkImage(index);
        }

        /// <summary>
        /// Hides the window at index 0 only.
        /// </summary>
        protected void HideTalkWindow()
        {
            this.TalkSystem.HideWindow(0);
        }

        protected void ShowLetterBox()
        {
            ScriptPlatform.LetterBox.Show();
        }

        protected void HideLetterBox()
        {
            ScriptPlatform.LetterBox.Hide();
        }

        protected void HideLetterBoxAtOnce()
        {
            ScriptPlatform.LetterBox.HideAtOnce();
        }
    }
}
