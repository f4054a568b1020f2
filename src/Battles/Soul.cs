/*
 * Sprite marker that, when asked, glides from its current position to a cell's foot position along
 * a cubic curve.
 */
namespace TORVAVIA.Battles {
	using UnityEngine;
	using TORVAVIA;

	[RequireComponent(typeof(SpriteRenderer))]
	public class Soul : MonoBehaviour {
		private SpriteRenderer spriteRenderer;

		SpriteRenderer SpriteRenderer { get { return this.spriteRenderer ?? (this.spriteRenderer = GetComponent<SpriteRenderer>()); } }

		public void TryFall(Point2 position) {
			var target = StageUtil.GetUnitFootPosition(position.x, position.y);
			if (this.transform.position != target) {
				float distance = Vector3.Distance(this.transform.position, target);
				// This is sqrt(2d/20), the time to cover distance d under a constant acceleration
				// of 20; for example, d = 10 gives 1 second.
				float flightTime = Mathf.Sqrt(2f * distance / 20f);
				var function = CubicFunction3.Process2PointsAndVelocity(0f, this.transform.position, flightTime, target, 0f, Vector3.zero);
				function.MoveTo(this.transform, flightTime, null);
			}
		}
	}
}
