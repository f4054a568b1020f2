/*
 * Race picker used while creating a unit. Show only stores the callbacks and activates the panel.
 * Update reacts to a change of the active toggle by showing that race's description, loading a
 * shell of a randomly chosen type and displaying its main image. OnSubmitted hands that last
 * loaded shell to the caller.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages.CreateSlaves
{
	public class SelectRace : MonoBehaviour
	{
		[SerializeField] ToggleGroup toggleGroup;
		[SerializeField] JapaneseHyphenation descriptionLabel;
		[SerializeField] Image image;
		Toggle currentToggle;
		Shell shell;
		Action onCanceled;
		Action<Shell> onSubmitted;

		public void Show(Action<Shell> onSubmitted, Action onCanceled)
		{
			this.onSubmitted = onSubmitted;
			this.onCanceled = onCanceled;
			gameObject.SetActive(true);
		}

		private void Update()
		{
			var toggle = toggleGroup.ActiveToggles().FirstOrDefault();
			if (toggle != currentToggle)
			{
				currentToggle = toggle;
				var item = currentToggle.GetComponent<SelectRaceItem>();
				descriptionLabel.SetText(item.Description);

				// A new random type is drawn every time the selection changes, so switching back
				// to a race can produce a different shell.
				shell = ShellTypeExpand.Load(item.ChoiceShellType());
				shell.LoadMainDialogImage(a =>
				{
					image.enabled = true;
					image.sprite = a.Image;
					image.SetNativeSize();
				});
			}
		}

		public void OnSubmitted()
		{
			onSubmitted(shell);
		}

		public void OnCanceled()
		{
			onCanceled();
		}
	}

	public class SelectRaceItem : MonoBehaviour
	{
		[SerializeField, Multiline] string description;
		[SerializeField] ShellType[] shellTypes;

		public string Description { get { return description; } }

		public ShellType ChoiceShellType()
		{
			var index = UnityEngine.Random.Range(0, shellTypes.Length);
			return shellTypes[index];
		}
	}
}
