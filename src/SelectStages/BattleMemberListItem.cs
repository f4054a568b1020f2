/*
 * Displays one battle team slot, showing either a ghost's face, name and level or an empty label,
 * and wires its main, move up and move down buttons to the given actions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
	public class BattleMemberListItem : MonoBehaviour
	{
		[SerializeField]
		private SpriteLoader face = default;
		[SerializeField]
		private Text nameLabel = default;
		[SerializeField]
		private Text levelLabel = default;
		[SerializeField]
		private Text emptyLabel = default;
		[SerializeField]
		private Button button = default;
		[SerializeField]
		private Button moveUpButton = default;
		[SerializeField]
		private Button moveDownButton = default;

		public void Show(Ghost ghost, Action submittedAction, Action moveUpAction, Action moveDownAction)
		{
			// Listeners are removed before new ones are added, so repeated Show calls on the same
			// slot replace the actions instead of stacking them.
			this.button.onClick.RemoveAllListeners();
			this.button.onClick.AddListener(() => submittedAction());
			this.moveUpButton.onClick.RemoveAllListeners();
			this.moveUpButton.onClick.AddListener(() => moveUpAction());
			this.moveDownButton.onClick.RemoveAllListeners();
			this.moveDownButton.onClick.AddListener(() => moveDownAction());
			// A null ghost marks an empty slot; only the empty label is visible, but all three
			// buttons keep their actions.
			if (ghost == null)
			{
				this.face.gameObject.SetActive(false);
				this.nameLabel.gameObject.SetActive(false);
				this.levelLabel.gameObject.SetActive(false);
				this.emptyLabel.gameObject.SetActive(true);
			}
			else
			{
				this.face.gameObject.SetActive(true);
				this.nameLabel.gameObject.SetActive(true);
				this.levelLabel.gameObject.SetActive(true);
				this.emptyLabel.gameObject.SetActive(false);
				this.face.LoadAsync(ghost.Shell.FacePath);
				this.nameLabel.text = Localization.Get(ghost.Name);
				// The level text uses a fixed prefix and is not passed through Localization.
				this.levelLabel.text = "Level " + ghost.Level;
			}
		}
	}
}
