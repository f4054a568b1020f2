/*
 * Shows one save slot: its label, with stars for clears, and either an empty marker or the last
 * log, play time and party faces.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	[RequireComponent(typeof(Button))]
	public class SaveDataViewItem : MonoBehaviour
	{
		[SerializeField]
		Text slotLabel;

		[SerializeField]
		Text chapterLabel;

		[SerializeField]
		Text playTimeLabel;

		[SerializeField]
		Text emptyLabel;

		[SerializeField]
		Transform infoRoot;
		
		[SerializeField]
		SpriteLoader[] faces;

		Button button;

		public Button Button
		{
			get
			{
				// The Button is fetched once, on first use, and RequireComponent puts one on the
				// object.
				return button ?? (button = GetComponent<Button>());
			}
		}

		public void Show(int slot, SaveData saveData)
		{
			// The auto-save slot gets a fixed Japanese label instead of a number.
			if(slot == SaveData.AutoSaveSlot)
			{
				slotLabel.text = "オートセーブ";
			}
			else
			{
				slotLabel.text = "Data " + slot;
			}

			if(saveData == null)
			{
				emptyLabel.gameObject.SetActive(true);
				infoRoot.gameObject.SetActive(false);
			}
			else
			{
				// One clear adds one star and two or more add two, while none adds nothing.
				if(saveData.ClearedCount == 1)
				{
					slotLabel.text += " ★";
				}
				else if(saveData.ClearedCount > 1)
				{
					slotLabel.text += " ★★";
				}
				emptyLabel.gameObject.SetActive(false);
				infoRoot.gameObject.SetActive(true);
				chapterLabel.text = saveData.LastLog;
				// Whole hours, days included, so 26 hours of play reads "26:…".
				playTimeLabel.text = ((int)saveData.PlayTime.TotalHours).ToString("D2") + ":" + saveData.PlayTime.Minutes.ToString("D2") + ":" + saveData.PlayTime.Seconds.ToString("D2");
				var shells = saveData.BattleMembers;
				for(int i = 0; i < faces.Length; ++i)
				{
					// Faces past the party size are hidden, so 2 members with 4 faces hides faces
					// 2 and 3.
					if(shells.Length <= i)
					{
						faces[i].gameObject.SetActive(false);
					}
					else
					{
						faces[i].gameObject.SetActive(true);
						faces[i].LoadAsync(ShellTypeExpand.Load(shells[i]).FacePath);
					}
				}
			}
		}
	}
}
