/*
 * Shows a guide message with an optional cancel button; the button appears only when a cancel
 * callback is given, and clicks call that callback until Hide clears it.
 */
namespace TORVAVIA.Battles
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class GuideWindow : MonoBehaviour
    {
        [SerializeField]
        Text label;

        [SerializeField]
        Button button;

        System.Action CancelCallback
        {
            get;
            set;
        }

        public void Show(string text, System.Action cancelCallback)
        {
            this.label.text = text;
            this.CancelCallback = cancelCallback;
            this.button.gameObject.SetActive(cancelCallback != null);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.CancelCallback = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A click after Hide, or when no callback was set, does nothing.
        /// </summary>
        public void OnClickedCancelButton()
        {
            if (this.CancelCallback != null)
            {
                CancelCallback();
            }
        }
    }
}
