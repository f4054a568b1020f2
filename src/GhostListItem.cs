/*
 * Fills one clickable row of a unit list with a ghost's face, name, level, job, equipped article
 * count and ability points, and keeps those columns current by rewriting them every frame.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
	/// <summary>
	/// ユニット一覧から選ぶ時に表示されるリストアイテム
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class GhostListItem : MonoBehaviour
	{
		[SerializeField]
		private SpriteLoader face = default;
		[SerializeField]
		private Text nameColumn = default;
		[SerializeField]
		private Text levelColumn = default;
		[SerializeField]
		private Text jobColumn = default;
		[SerializeField]
		private Text equipColumn = default;
		[SerializeField]
		private Text spColumn = default;
		private Button button = default;
		private Button Button { get { return this.button ?? (this.button = this.GetComponent<Button>()); } }
		private Ghost ghost = default;

		public void Show(Ghost ghost, Action callback)
		{
			this.ghost = ghost;
			this.Button.onClick.AddListener(() => callback());
			this.face.LoadAsync(ghost.Shell.FacePath);
			// The face is shifted only for face names listed in FaceLayout, and the stored offset
			// is added to a base y of -80; for example, an offset of 10 gives anchored position
			// (60, -70).
			if (FaceLayout.Instance.VerticalPositions.ContainsKey(ghost.Shell.FaceName))
				((RectTransform)this.face.transform).anchoredPosition = new Vector2(60, -80 + FaceLayout.Instance.VerticalPositions[ghost.Shell.FaceName]);// y=80:区切りとなるように
			this.Refresh();
		}

		private void Update()
		{
			// Refresh reads the ghost stored by Show, so Show must run before the first Update.
			this.Refresh();
		}

		private void Refresh()
		{
			this.nameColumn.text = Localization.Get(this.ghost.Name);
			this.levelColumn.text = Localization.Get("SelectStage.Menu.UnitList.Level", "{level}", this.ghost.Level.ToString());
			// Counts non-null slots against the array length; for example, two of four slots
			// filled gives count 2 and max 4.
			this.equipColumn.text = Localization.Get("SelectStage.Menu.UnitList.EquipCount", "{count}", this.ghost.EquipArticles.Count(a => a != null).ToString(), "{max}", this.ghost.EquipArticles.Length.ToString());
			this.jobColumn.text = Localization.Get(this.ghost.Job.DisplayName);
			// Points are indexed by the ghost's current job, so the shown value follows a job
			// change.
			this.spColumn.text = "AP " + this.ghost.UnlockAbilityPoints[this.ghost.Job];
		}
	}
}
