/*
 * Converts grid coordinates to world positions and computes cone- and line-shaped target cells.
 * Each cell is 1.5 world units square, and p and q are fractions across a cell; a half-up cell
 * maps q into its upper half. The public position methods read the cell's HalfUp flag when the
 * coordinates lie inside the field and treat cells outside it as flat.
 */
namespace TORVAVIA.Battles {
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public static class StageUtil {
		public static Vector3 GetUnitFootPosition(int x, int y) {
			if (x >= 0 && y >= 0 && x < Battle.Instance.BattleField.Width && y < Battle.Instance.BattleField.Height) {
				return GetUnitFootPosition(x, y, Battle.Instance.BattleField.Cells[x, y].HalfUp);
			} else {
				return GetUnitFootPosition(x, y, false);
			}
		}

		private static Vector3 GetUnitFootPosition(int x, int y, bool halfUpCell) {
			// Foot means centred horizontally (p 0.5) at the cell's floor (q 0).
			return GetUnitPosition(x, y, 0.5f, 0f, halfUpCell);
		}

		public static Vector3 GetUnitPosition(int x, int y, float p, float q) {
			if (x >= 0 && y >= 0 && x < Battle.Instance.BattleField.Width && y < Battle.Instance.BattleField.Height) {
				return GetUnitPosition(x, y, p, q, Battle.Instance.BattleField.Cells[x, y].HalfUp);
			} else {
				return GetUnitPosition(x, y, p, q, false);
			}
		}

		private static Vector3 GetUnitPosition(int x, int y, float p, float q, bool halfUpCell) {
			var v = GetCellPosition(x, y, p, 0f, halfUpCell);
			// Here q raises the point by whole cell heights above the floor, and a half-up cell's
			// floor is its midpoint.
			v.y += q * 1.5f;
			return v;
		}

		public static Vector3 GetCellPosition(int x, int y) {
			// Among the public position methods, this one alone also falls back when
			// Battle.Instance is null.
			if (Battle.Instance != null && x >= 0 && y >= 0 && x < Battle.Instance.BattleField.Width && y < Battle.Instance.BattleField.Height) {
				return GetCellPosition(x, y, Battle.Instance.BattleField.Cells[x, y].HalfUp);
			} else {
				return GetCellPosition(x, y, false);
			}
		}

		public static Vector3 GetCellPosition(int x, int y, bool halfUpCell) {
			return GetCellPosition(x, y, 0.5f, 0.5f, halfUpCell);
		}

		public static Vector3 GetCellPosition(int i, int j, float p, float q, bool halfUpCell = false) {
			if (halfUpCell) {
				// For example, q=0.5 becomes 0.75, so the centre of half-up cell (2,3) is (3.75,
				// 5.625).
				q = Mathf.Lerp(0.5f, 1f, q);
			}
			return new Vector3((i + p) * 1.5f, (j + q) * 1.5f, 0f);
		}

		public static Bounds GetBounds(int width, int height) {
			var min = GetCellPosition(0, 0, 0f, 0f, false);
			var max = GetCellPosition(width - 1, height - 1, 1f, 1f, false);
			// For a 4×3 field, min is (0,0) and max is (6,4.5), giving centre (3,2.25) and size
			// (6,4.5).
			return new Bounds((min + max) / 2f, max - min);
		}

		public static Vector3 GetCenter(int width, int height) {
			return StageUtil.GetBounds(width, height).center;
		}

		public static IEnumerable<Point2> ComputeConeRange(Point2 subject, Point2 target, int minRange, int maxRange, Point2 angleRange) {
			var angle = target - subject;
			// An exact diagonal, including target equal to subject, has no dominant axis, so the
			// result is null.
			if (Mathf.Abs(angle.x) == Mathf.Abs(angle.y)) {
				return null;
			}

			// Chooses the entry in Point2.Directions with the largest dot product with the offset.
			var currentAngle = Point2.Directions.OrderByDescending(a => Point2.Dot(a, angle)).First();
			return ComputeConeRange(minRange, maxRange, currentAngle, angleRange).Select(a => a + subject);
		}

		private static IEnumerable<Point2> ComputeConeRange(int minRange, int maxRange, Point2 direction, Point2 angleRange) {
			// The two cone edges come from rotating the direction by angleRange and by its
			// y-negated copy.
			var minAngle = Point2.Rotate(direction, new Point2(angleRange.x, -angleRange.y));
			var maxAngle = Point2.Rotate(direction, angleRange);
			for (int i = -maxRange; i <= maxRange; i++) {
				for (int j = -maxRange; j <= maxRange; j++) {
					var a = new Point2(i, j);
					// Cross-product signs keep offsets lying between the two edges. Offsets
					// exactly on an edge pass, because only strict signs reject.
					if (Point2.Cross(a, maxAngle) < 0) {
						continue;
					}
					if (Point2.Cross(a, minAngle) > 0) {
						continue;
					}
					// Chebyshev distance makes each ring square; (3,-1) has distance 3.
					var d = Mathf.Max(Mathf.Abs(i), Mathf.Abs(j));
					if (d <= maxRange && d >= minRange) {
						yield return a;
					}
				}
			}
		}

		public static IEnumerable<Point2> ComputeHorizontalLineRange(Point2 subject, Point2 target, int minRange, int maxRange) {
			var direction = target - subject;
			// A purely vertical offset yields null.
			if (direction.x == 0) {
				return null;
			}

			// x is reduced to ±1 and y dropped. An offset of (-4,2) with range 1..3 yields subject
			// plus (-1,0), (-2,0) and (-3,0).
			direction.x /= Mathf.Abs(direction.x);
			direction.y = 0;

			return ComputeHorizontalLineRange(minRange, maxRange, direction).Select(a => a + subject);
		}

		private static IEnumerable<Point2> ComputeHorizontalLineRange(int minRange, int maxRange, Point2 direction) {
			// A minRange of 0 includes the subject cell itself.
			for (int i = minRange; i <= maxRange; i++) {
				yield return direction * i;
			}
		}
	}
}
