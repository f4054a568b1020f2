using System;
using System.Collections.Generic;
using TORVAVIA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// Dialog with an optional message and one button per label. It is set up by Show after
	/// instantiation. Each button destroys the dialog and reports its index, and the back key
	/// cancels when allowed. Start plays the opening scale tween.
	/// </summary>
	public class SelectDialog : MonoBehaviour
	{
		[SerializeField]
		private Text message;

		[SerializeField]
		private GameObject buttonPrefab;

		[SerializeField]
		private RectTransform window;

		private bool acceptBackKey;

		private Action<int> onSubmittedCallback;

		private Action onCanceled;

		private void Start()
		{
			// Starts a 0.1 second scale tween on the window, from 0.8 with an easeOutBack curve.
			Tween.Scale(this.window.gameObject, 0.1f, true).From(Vector3.one * 0.8f).Function(new Func<float, float, float, float>(EasingUtil.easeOutBack));
		}

		public void Show(string message, List<string> buttons, Action<int> onSubmitted, Action onCanceled, bool acceptBackKey = true)
		{
			if (string.IsNullOrEmpty(message))
			{
				// An empty or null message hides the label rather than showing blank text.
				this.message.enabled = false;
			}
			else
			{
				this.message.text = message;
			}
			this.onSubmittedCallback = onSubmitted;
			for (int i = 0; i < buttons.Count; i++)
			{
				// The per-iteration copy gives each listener its own index, so the third button
				// reports 2 rather than the final loop value.
				int index = i;
				Button button = UnityEngine.Object.Instantiate<GameObject>(this.buttonPrefab, this.window).GetComponent<Button>();
				button.GetComponentInChildren<Text>().text = buttons[i];
				button.onClick.AddListener(delegate
				{
					UnityEngine.Object.Destroy(base.gameObject);
					this.onSubmittedCallback(index);
				});
			}
			this.onCanceled = onCanceled;
			this.acceptBackKey = acceptBackKey;
		}

		public void OnPressedBackKey()
		{
			if (this.acceptBackKey)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				// onCanceled must be non-null whenever acceptBackKey is true.
				this.onCanceled();
			}
		}
	}
}
