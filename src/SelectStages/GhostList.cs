/*
 * Lists party ghosts, optionally filtered and sorted by level from highest down, one row per ghost
 * whose click passes that ghost to the callback. Rows are cleared at the start of each Show and
 * again when the list is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
	public class GhostList : MonoBehaviour
	{
		/// <summary>
		/// items is keyed by ghost, so Add throws if PartyGhosts yields the same ghost twice.
		/// </summary>
		readonly Dictionary<Ghost, GhostListItem> items = new Dictionary<Ghost, GhostListItem>();
		[SerializeField]
		private ScrollRect scrollRect = default;
		[SerializeField]
		private GameObject ghostListItemPrefab = default;
		private Action onCanceled = default;

		private void Clear()
		{
			this.items.Clear();
			foreach (RectTransform child in this.scrollRect.content)
			{
				Destroy(child.gameObject);
			}
		}

		public void Show(Action<Ghost> callback, Action onCanceled = null, Func<Ghost, bool> condition = null)
		{
			this.Clear();
			this.gameObject.SetActive(true);
			IEnumerable<Ghost> ghosts = GameData.Instance.PartyGhosts;
			if (condition != null)
				ghosts = ghosts.Where(condition);
			var list = ghosts.OrderByDescending(a => a.Level);
			foreach (var ghost in list)
			{
				var obj = Instantiate(this.ghostListItemPrefab, this.scrollRect.content, false);
				var ghostListItem = obj.GetComponent<GhostListItem>();
				ghostListItem.Show(ghost, () => callback(ghost));
				items.Add(ghost, ghostListItem);
			}
			this.onCanceled = onCanceled;
			// A vertical normalized position of 1 scrolls the list back to the top.
			this.scrollRect.verticalNormalizedPosition = 1;
		}

		/// <summary>
		/// Runs the onCanceled action stored by Show if one was given; otherwise it only hides the
		/// list.
		/// </summary>
		public void OnCanceled()
		{
			if (this.onCanceled != null)
			{
				this.onCanceled();
			}
			else
			{
				this.gameObject.SetActive(false);
			}
		}

		private void OnDisable()
		{
			this.Clear();
		}
	}
}
