/*
 * Shows dialogue through one or more TalkWindow components in two modes. Talk waits for clicks:
 * OnClickedScreen first finishes the text still being typed, and a click after the window reports
 * Finished fires the stored callback once. AutoTalk, which Talk also uses when ForceAuto is set,
 * instead stores a callback that Update fires as soon as the current window finishes. Each mode
 * clears the other's callback, so only one callback is pending at a time.
 */
using System;
using UnityEngine;

namespace TORVAVIA
{
    [RequireComponent(typeof(Modal),typeof(KeyInterceptor))]
    public class TalkSystem : MonoBehaviour
    {
        [SerializeField]
        private TalkWindow[] talkWindows;

        int currentIndex;

        Action callback;                // 1クリックさせたいときに
        Action messageFinishedCallback; // 連続したい場合

        public bool ForceAuto
        {
            get;
            set;
        }

        /// <summary>
        /// With several windows, index picks the window and face slot 0 is used. With one window,
        /// index picks the face slot inside that window.
        /// </summary>
        private bool MultiWindow
        {
            get
            {
                return this.talkWindows.Length > 1;
            }
        }

        /// <summary>
        /// Faces are hidden on every window whenever this object is disabled.
        /// </summary>
        void OnDisable()
        {
            foreach (var item in this.talkWindows)
            {
                item.HideAllFaces();
            }
        }

        /// <summary>
        /// 会話
        /// </summary>
        public void Talk(int index, Talker talker, string text, bool vibrate, Action callback)
        {
            // The object is activated before branching into either mode, because Update, which
            // drives auto mode, only runs while the object is active.
            gameObject.SetActive(true);

            if (this.ForceAuto)
            {
                this.AutoTalk(index, talker, text, vibrate, callback);
                return;
            }

            this.callback = callback;
            this.messageFinishedCallback = null;

            if (this.MultiWindow)
            {
                this.currentIndex = index;
                this.talkWindows[this.currentIndex].gameObject.SetActive(true);
                this.talkWindows[this.currentIndex].Set(0, talker);
            }
            else
            {
                this.currentIndex = 0;
                this.talkWindows[this.currentIndex].gameObject.SetActive(true);
                this.talkWindows[this.currentIndex].Set(index, talker);
            }

            this.talkWindows[this.currentIndex].Talk(text, 0.02f);
            this.talkWindows[this.currentIndex].Vibrate.enabled = vibrate;
        }

        /// <summary>
        /// 大量行のオート送りメッセージ
        /// </summary>
        public void AutoTalk(int index, Talker talker, string text, bool vibrate, Action callback)
        {
            this.messageFinishedCallback = callback;
            this.callback = null;

            if (this.MultiWindow)
            {
                this.currentIndex = index;
                this.talkWindows[this.currentIndex].gameObject.SetActive(true);
                this.talkWindows[this.currentIndex].Set(0, talker);
            }
            else
            {
                this.currentIndex = 0;
                this.talkWindows[this.currentIndex].gameObject.SetActive(true);
                this.talkWindows[this.currentIndex].Set(index, talker);
            }

            this.talkWindows[this.currentIndex].Talk(text, 0.02f);
            this.talkWindows[this.currentIndex].Vibrate.enabled = vibrate;
        }

        /// <summary>
        /// 互換用
        /// </summary>
        /// <param name="index"></param>
        public void HideTalkImage(int index)
        {
            if (this.MultiWindow)
            {
                this.talkWindows[index].HideImage(0);
            }
            else
            {
                this.talkWindows[0].HideImage(index);
            }
        }

        /// <summary>
        /// In single-window mode the index is ignored and window 0 is hidden.
        /// </summary>
        public void HideWindow(int index)
        {
            if (this.MultiWindow)
            {
                this.talkWindows[index].gameObject.SetActive(false);
            }
            else
            {
                this.talkWindows[0].gameObject.SetActive(false);
            }
        }

        public void OnClickedScreen()
        {
            // A first click on text that is still typing only finishes it; the callback needs a
            // further click.
            if (this.talkWindows[this.currentIndex].Finished)
            {
                // The callback is cleared before it is called, so it can start a new Talk whose
                // callback is not wiped afterward.
                var save = this.callback;
                this.callback = null;
                if (save != null)
                {
                    save();
                }
            }
            else
            {
                this.talkWindows[this.currentIndex].Finish();
            }
        }

        void Update()
        {
            // Polls the current window every frame. The callback is cleared before it is invoked,
            // for the same reason as in OnClickedScreen.
            if (this.messageFinishedCallback != null && talkWindows[this.currentIndex].Finished)
            {
                var cb = this.messageFinishedCallback;
                this.messageFinishedCallback = null;
                cb();
            }
        }
    }
}
