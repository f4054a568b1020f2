/*
 * Chest sprite holding money and a list of articles. Open swaps in the opened sprite, and TryFall
 * glides the chest to a cell's foot position, the same way Soul moves.
 */
namespace TORVAVIA.Battles {
	using System.Collections.Generic;
	using UnityEngine;

	[RequireComponent(typeof(SpriteRenderer))]
	public class Treasure : MonoBehaviour {
		[SerializeField]
		private Sprite openedSprite;
		private List<Article> articles;
		private SpriteRenderer spriteRenderer;

		/// <summary>
		/// Created on first access, so this never returns null.
		/// </summary>
		public List<Article> Articles { get { return this.articles ?? (this.articles = new List<Article>()); } }

		public int Money { get; set; }

		SpriteRenderer SpriteRenderer { get { return this.spriteRenderer ?? (this.spriteRenderer = GetComponent<SpriteRenderer>()); } }

		public void Open() {
			this.SpriteRenderer.sprite = this.openedSprite;
		}

		public void TryFall(Point2 position) {
			var target = StageUtil.GetUnitFootPosition(position.x, position.y);
			// If the chest is already at the target, no motion starts.
			if (this.transform.position != target) {
				float distance = Vector3.Distance(this.transform.position, target);
				float flightTime = Mathf.Sqrt(2f * distance / 20f);
				var function = CubicFunction3.Process2PointsAndVelocity(0f, this.transform.position, flightTime, target, 0f, Vector3.zero);
				function.MoveTo(this.transform, flightTime, null);
			}
		}
	}
}
