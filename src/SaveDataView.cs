/*
 * Lists every save slot in a scroll view for saving or loading. In save mode the auto-save slot is
 * disabled, and other slots save the current game, asking first if the slot holds data. In load
 * mode only filled slots are clickable, and they pass their slot and data to the caller. Refresh
 * rereads each slot into the same items, and OnDisable destroys them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	public class SaveDataView : MonoBehaviour
	{
		public enum Mode
		{
			Save,
			Load,
		}

		[SerializeField]
		Text caption;

		[SerializeField]
		ScrollRect scrollRect;

		[SerializeField]
		GameObject saveDataViewItemPrefab;

		SaveDataViewItem[] items;

		public void ShowAsSaveMode()
		{
			Show(Mode.Save, (slot, saveData) =>
			{
				if(saveData != null)
				{
					UIResource.Instance.CreateConfirmDialog(Localization.Get("SaveList.OverwriteWarning"),
						Localization.Get("SaveList.OverwriteWarningYes"), Localization.Get("SaveList.OverwriteWarningNo"),
						() =>
						{
							// The count is raised before the snapshot, so the saved data includes
							// this save.
							GameData.Instance.IncreaseSavedCount();
							saveData = new SaveData(GameData.Instance);
							saveData.Save(slot);
							Refresh();
						}, null, true);
				}
				else
				{
					GameData.Instance.IncreaseSavedCount();
					saveData = new SaveData(GameData.Instance);
					saveData.Save(slot);
					Refresh();
				}
			});
		}
		
		public void ShowAsLoadMode(System.Action<int, SaveData> onSubmitted)
		{
			Show(Mode.Load, onSubmitted);
		}
		
		void Show(Mode mode, System.Action<int, SaveData> onSubmitted)
		{
			switch(mode)
			{
				case Mode.Save:
					caption.text = "Save";
					break;

				case Mode.Load:
					caption.text = "Load";
					break;
			}

			gameObject.SetActive(true);
			// Show expects the content to be empty; previous items are removed only in OnDisable.
			items = new SaveDataViewItem[SaveData.FileCount];
			for(int i = 0; i < SaveData.FileCount; ++i)
			{
				// Each pass makes its own copy, because the for variable is shared and every
				// lambda would otherwise see its final value.
				int slot = i;
				var saveData = SaveData.Load(i);

				var item = Instantiate(saveDataViewItemPrefab, scrollRect.content, false);
				var itemView = item.GetComponent<SaveDataViewItem>();
				items[i] = itemView;
				itemView.Show(i, saveData);
				if(mode == Mode.Save)
				{
					if(slot == SaveData.AutoSaveSlot)
					{
						itemView.Button.interactable = false;
					}
					else
					{
						// The slot is read again on click, so after a save the overwrite check
						// sees the new file.
						itemView.Button.onClick.AddListener(() => onSubmitted(slot, SaveData.Load(slot)));
					}
				}
				else
				{
					if(saveData != null)
					{
						itemView.Button.onClick.AddListener(() => onSubmitted(slot, saveData));
					}
					else
					{
						itemView.Button.interactable = false;
					}
				}
			}
		}

		void OnDisable()
		{
			foreach(Transform i in scrollRect.content)
			{
				Destroy(i.gameObject);
			}
		}

		/// <summary>
		/// Needs Show to have run first so that items is set.
		/// </summary>
		public void Refresh()
		{
			for(int i = 0; i < items.Length; ++i)
			{
				var saveData = SaveData.Load(i);
				items[i].Show(i, saveData);
			}
		}
	}
}
