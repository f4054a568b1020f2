/*
 * Job picker used while creating a unit. Show fills the scroll list with one toggle per changeable
 * job of the given shell, switches the first one on, loads the shell's main image and centres the
 * carousel after a short delay. Update watches the toggle group and refreshes the description
 * whenever the active toggle changes, and OnSubmitted returns that toggle's job. Disabling
 * destroys the list items.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages.CreateSlaves
{
	public class SelectJob : MonoBehaviour
	{
		[SerializeField] ToggleGroup toggleGroup;
		[SerializeField] JapaneseHyphenation descriptionLabel;
		[SerializeField] GameObject itemPrefab;
		[SerializeField] ScrollRect scrollRect;
		[SerializeField] Image image;
		Toggle currentToggle;
		Action onCanceled;
		Action<Job> onSubmitted;

		public void Show(Shell shell, Action<Job> onSubmitted, Action onCanceled)
		{
			this.onSubmitted = onSubmitted;
			this.onCanceled = onCanceled;
			gameObject.SetActive(true);

			var firstIsOn = false;
			foreach (var j in shell.ChangeableJobs)
			{
				var item = Instantiate(itemPrefab, scrollRect.content).GetComponent<SelectJobItem>();
				toggleGroup.RegisterToggle(item.Toggle);
				item.Toggle.group = toggleGroup;
				item.Set(j);
				// Only the first toggle created is switched on, so the group starts with a single
				// selection.
				if (!firstIsOn)
				{
					firstIsOn = true;
					item.Toggle.isOn = true;
				}
			}

			shell.LoadMainDialogImage(a =>
			{
				image.enabled = true;
				image.sprite = a.Image;
				image.SetNativeSize();
			});

			TaskManager.Instance.DelayOrder(() => scrollRect.GetComponent<AsPerSpec.CarouselToggler>().CenterOnToggled(), 0.01f);
		}

		private void Update()
		{
			var toggle = toggleGroup.ActiveToggles().FirstOrDefault();
			// currentToggle starts as null, so the first frame that has an active toggle always
			// fills in the description.
			if (toggle != currentToggle)
			{
				currentToggle = toggle;
				var item = currentToggle.GetComponent<SelectJobItem>();
				descriptionLabel.SetTextFormatting(item.Job.Description);
			}
		}

		public void OnSubmitted()
		{
			var item = currentToggle.GetComponent<SelectJobItem>();
			onSubmitted(item.Job);
		}

		public void OnCanceled()
		{
			if (onCanceled != null)
			{
				onCanceled();
			}
		}

		private void OnDisable()
		{
			foreach (Transform t in scrollRect.content)
			{
				Destroy(t.gameObject);
			}
		}
	}

	/// <summary>
	/// List row that keeps its job and shows the job's localized name.
	/// </summary>
	public class SelectJobItem : MonoBehaviour
	{
		[SerializeField] Toggle toggle;
		[SerializeField] Text label;

		public Toggle Toggle { get { return toggle; } }
		public Job Job { get; private set; }

		public void Set(Job job)
		{
			Job = job;
			label.text = Localization.Get(job.DisplayName);
		}
	}
}
