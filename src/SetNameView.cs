/*
 * Text-entry dialog loaded from Resources and prefilled with the original text. Submit passes the
 * input text to the callback and cancel passes null, after the view is destroyed in both cases.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class SetNameView : MonoBehaviour
	{
		[SerializeField]
		private Text captionLabel;

		[SerializeField]
		private Text submitLabel;

		[SerializeField]
		private Text cancelLabel;

		[SerializeField]
		private InputField inputField;

		private Action<string> callback;

		/// <summary>
		/// Loads the prefab on every call, and callback must be non-null because both buttons
		/// invoke it.
		/// </summary>
		public static void Create(string caption, string submitText, string cancelText, string originalText, Action<string> callback)
		{
			GameObject prefab = Resources.Load<GameObject>("View/SetNameView");
			GameObject view = UnityEngine.Object.Instantiate<GameObject>(prefab);
			view.GetComponent<SetNameView>().Show(caption, submitText, cancelText, originalText, callback);
		}

		private void Show(string caption, string submitText, string cancelText, string originalText, Action<string> callback)
		{
			this.captionLabel.text = caption;
			this.submitLabel.text = submitText;
			this.cancelLabel.text = cancelText;
			this.inputField.text = originalText;
			this.callback = callback;
		}

		public void OnClickedSubmitButton()
		{
			// Destroy is deferred, so the input field can still be read after the call.
			UnityEngine.Object.Destroy(base.gameObject);
			this.callback(this.inputField.text);
		}

		public void OnClickedCancelButton()
		{
			UnityEngine.Object.Destroy(base.gameObject);
			// The callback receives null on cancel, which sets it apart from a submitted empty
			// string.
			this.callback(null);
		}
	}
}
