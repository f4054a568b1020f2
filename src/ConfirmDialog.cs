using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// A dialog with a message and up to two buttons. The prefab wires the submit button to
	/// OnSubmitted, the cancel button to OnCanceled and a Cancel KeyBind to OnPressedBackKey.
	/// </summary>
	public class ConfirmDialog : MonoBehaviour
	{
		[SerializeField]
		private Text message;

		[SerializeField]
		private Button submitButton;

		[SerializeField]
		private Text submitLabel;

		[SerializeField]
		private Button cancelButton;

		[SerializeField]
		private Text cancelLabel;

		private Action onSubmitted;
		private Action onCanceled;
		private bool acceptBackKey;

		/// <summary>
		/// A null or empty message hides the message label; a null button text hides that button.
		/// Either callback may be null.
		/// </summary>
		public void Show(string message, string submitText, string cancelText, Action onSubmitted, Action onCanceled, bool acceptBackKey)
		{
			if (this.message)
			{
				if (string.IsNullOrEmpty(message))
				{
					this.message.enabled = false;
				}
				else
				{
					this.message.text = message;
				}
			}
			SetButton(this.submitButton, this.submitLabel, submitText);
			SetButton(this.cancelButton, this.cancelLabel, cancelText);
			this.onSubmitted = onSubmitted;
			this.onCanceled = onCanceled;
			this.acceptBackKey = acceptBackKey;
		}

		public void OnSubmitted()
		{
			// Destroyed before the callback, so the callback can open another dialog.
			Destroy(this.gameObject);
			if (this.onSubmitted != null) this.onSubmitted();
		}

		public void OnCanceled()
		{
			Destroy(this.gameObject);
			if (this.onCanceled != null) this.onCanceled();
		}

		public void OnPressedBackKey()
		{
			if (this.acceptBackKey)
			{
				this.OnCanceled();
			}
		}

		private static void SetButton(Button button, Text label, string text)
		{
			if (button)
			{
				button.gameObject.SetActive(text != null);
			}
			if (label && text != null)
			{
				label.text = text;
			}
		}
	}
}
