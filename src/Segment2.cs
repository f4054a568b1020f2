using UnityEngine;


namespace TORVAVIA
{
	/// <summary>
	/// A line segment on the plane.
	/// </summary>
	public struct Segment2
	{
		public Vector2 from;
		public Vector2 to;


		/// <summary>
		/// True when the segment passes through the inside of the rect; only touching its edge or
		/// corner does not count.
		/// </summary>
		public bool Collide(Rect rect)
		{
			return MathUtil.SegmentCrossesBox(from.x, from.y, to.x, to.y, rect.xMin, rect.yMin, rect.xMax, rect.yMax);
		}
	}
}
