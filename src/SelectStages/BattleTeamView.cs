/*
 * Shows battle team slots bound by index to GameData.Instance.BattleSlaves. The player can pick a
 * ghost for a slot from a GhostList or swap neighbouring slots, and every slot is redrawn after
 * each change.
 */
using System;
using System.Linq;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
	public class BattleTeamView : MonoBehaviour
	{
		[SerializeField]
		private BattleMemberListItem[] slots = default;

		public void Show()
		{
			this.gameObject.SetActive(true);
			this.Refresh();
		}

		private void Refresh()
		{
			var battleSlaves = GameData.Instance.BattleSlaves;
			// One BattleSlaves entry is read per slot, so BattleSlaves needs at least as many
			// entries as there are slots.
			for (int i = 0; i < this.slots.Length; i++)
			{
				// index copies i so that each lambda keeps its own slot number instead of the
				// shared loop variable.
				int index = i;
				var ghost = battleSlaves[i];
				this.slots[i].Show(ghost, () => this.OnClickedSlot(index), () => OnClickedMoveUpButton(index), () => OnClickedMoveDownButton(index));
			}
		}

		public void OnCanceled()
		{
			this.gameObject.SetActive(false);
		}

		private void OnClickedSlot(int index)
		{
			var list = Instantiate(UIResource.Instance.ghostListPrefab, transform, false);
			var ghostList = list.GetComponent<GhostList>();
			ghostList.Show(ghost =>
			{
				GameData.Instance.BattleSlaves[index] = ghost;
				Destroy(list);
				this.Refresh();
			}, () => Destroy(list), a => GameData.Instance.Summoner != a && !GameData.Instance.BattleSlaves.Contains(a));
		}

		private void OnClickedMoveUpButton(int index)
		{
			if (index > 0)
			{
				var item = GameData.Instance.BattleSlaves[index];
				GameData.Instance.BattleSlaves[index] = GameData.Instance.BattleSlaves[index - 1];
				GameData.Instance.BattleSlaves[index - 1] = item;
				this.Refresh();
			}
		}

		private void OnClickedMoveDownButton(int index)
		{
			// Moving slot i down is done by moving slot i + 1 up; for example, down on slot 2
			// swaps entries 2 and 3.
			if (index + 1 < GameData.Instance.BattleSlaves.Length)
			{
				this.OnClickedMoveUpButton(index + 1);
			}
		}
	}
}
