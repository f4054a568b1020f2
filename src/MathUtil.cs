using System;
using System.Collections.Generic;
using UnityEngine;


namespace TORVAVIA
{
	public static class MathUtil
	{
		/// <summary>
		/// The smallest bounds holding every point; an empty list gives empty bounds at the
		/// origin.
		/// </summary>
		public static Bounds ComputeMinBounds(List<Vector3> points)
		{
			if (points.Count == 0) return new Bounds(Vector3.zero, Vector3.zero);
			var bounds = new Bounds(points[0], Vector3.zero);
			for (var i = 1; i < points.Count; i++)
			{
				bounds.Encapsulate(points[i]);
			}
			return bounds;
		}


		/// <summary>
		/// The cells whose square (side 1 around the cell's centre) the segment between the two
		/// cell centres passes through, both ends included, in order of x then y. Squares the
		/// segment only touches at a corner or an edge are left out, so (0, 0) to (2, 2) gives
		/// (0, 0), (1, 1) and (2, 2).
		/// </summary>
		public static IEnumerable<Point2> CollideCellsByLineSegment(Point2 from, Point2 to)
		{
			var minX = Math.Min(from.x, to.x);
			var maxX = Math.Max(from.x, to.x);
			var minY = Math.Min(from.y, to.y);
			var maxY = Math.Max(from.y, to.y);
			for (var x = minX; x <= maxX; x++)
			{
				for (var y = minY; y <= maxY; y++)
				{
					if (SegmentCrossesBox(from.x, from.y, to.x, to.y, x - 0.5, y - 0.5, x + 0.5, y + 0.5))
					{
						yield return new Point2(x, y);
					}
				}
			}
		}


		/// <summary>
		/// Clips the segment against the box (Liang-Barsky) and tells whether a part of positive
		/// length, or a single point strictly inside, is left inside it.
		/// </summary>
		internal static bool SegmentCrossesBox(double x0, double y0, double x1, double y1, double minX, double minY, double maxX, double maxY)
		{
			var dx = x1 - x0;
			var dy = y1 - y0;
			if (dx == 0 && dy == 0)
			{
				return minX < x0 && x0 < maxX && minY < y0 && y0 < maxY;
			}
			double t0 = 0, t1 = 1;
			if (!Clip(-dx, x0 - minX, ref t0, ref t1)) return false;
			if (!Clip(dx, maxX - x0, ref t0, ref t1)) return false;
			if (!Clip(-dy, y0 - minY, ref t0, ref t1)) return false;
			if (!Clip(dy, maxY - y0, ref t0, ref t1)) return false;
			return t0 < t1;
		}


		private static bool Clip(double p, double q, ref double t0, ref double t1)
		{
			if (p == 0)
			{
				// Parallel to this edge: inside only strictly within it.
				return q > 0;
			}
			var r = q / p;
			if (p < 0)
			{
				if (r > t1) return false;
				if (r > t0) t0 = r;
			}
			else
			{
				if (r < t0) return false;
				if (r < t1) t1 = r;
			}
			return true;
		}
	}
}
