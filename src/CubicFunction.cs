using System;
using UnityEngine;


namespace TORVAVIA
{
	/// <summary>
	/// f(t) = a t^3 + b t^2 + c t + d. Each factory takes points (t, f(t)), velocities (t, f'(t))
	/// and accelerations (t, f''(t)) and gives the polynomial of the lowest degree through them:
	/// two conditions give a line, three a quadratic, four a cubic.
	/// </summary>
	public class CubicFunction
	{
		private CubicFunction(float a, float b, float c, float d)
		{
			this.a = a;
			this.b = b;
			this.c = c;
			this.d = d;
		}


		public float Evaluate(float t)
		{
			return ((a * t + b) * t + c) * t + d;
		}


		/// <summary>
		/// The derivative f'(t).
		/// </summary>
		public float Velocity(float t)
		{
			return (3 * a * t + 2 * b) * t + c;
		}


		public static CubicFunction Process2Points(Vector2 p, Vector2 q)
		{
			return Solve(Point(p), Point(q));
		}


		public static CubicFunction Process3Points(Vector2 p, Vector2 q, Vector2 r)
		{
			return Solve(Point(p), Point(q), Point(r));
		}


		public static CubicFunction Process4Points(Vector2 p, Vector2 q, Vector2 r, Vector2 s)
		{
			return Solve(Point(p), Point(q), Point(r), Point(s));
		}


		public static CubicFunction Process2PointsAndVelocity(Vector2 p, Vector2 q, Vector2 v)
		{
			return Solve(Point(p), Point(q), Velocity(v));
		}


		public static CubicFunction Process2PointsAnd2Velocities(Vector2 p, Vector2 q, Vector2 v1, Vector2 v2)
		{
			return Solve(Point(p), Point(q), Velocity(v1), Velocity(v2));
		}


		public static CubicFunction Process2PointsVelocityAndAccel(Vector2 p, Vector2 q, Vector2 v, Vector2 acceleration)
		{
			return Solve(Point(p), Point(q), Velocity(v), Acceleration(acceleration));
		}


		public static CubicFunction Process3PointsAndVelocity(Vector2 p, Vector2 q, Vector2 r, Vector2 v)
		{
			return Solve(Point(p), Point(q), Point(r), Velocity(v));
		}


		/// <summary>
		/// One condition as a row over the coefficients of t^0 .. t^3, with its value last.
		/// </summary>
		private static double[] Point(Vector2 p)
		{
			double t = p.x;
			return new double[] { 1, t, t * t, t * t * t, p.y };
		}


		private static double[] Velocity(Vector2 v)
		{
			double t = v.x;
			return new double[] { 0, 1, 2 * t, 3 * t * t, v.y };
		}


		private static double[] Acceleration(Vector2 v)
		{
			double t = v.x;
			return new double[] { 0, 0, 2, 6 * t, v.y };
		}


		/// <summary>
		/// Solves n conditions for the coefficients of t^0 .. t^(n-1) by Gauss-Jordan
		/// elimination. When the conditions don't fix a coefficient (two points at the same t, as
		/// a move of zero duration gives), it is left 0, so the curve still passes the first of
		/// them.
		/// </summary>
		private static CubicFunction Solve(params double[][] rows)
		{
			var n = rows.Length;
			var k = new double[4];
			var rowOfColumn = new int[n];
			var row = 0;
			for (var col = 0; col < n; col++)
			{
				rowOfColumn[col] = -1;
				if (row >= n) continue;
				var pivot = row;
				for (var i = row + 1; i < n; i++)
				{
					if (Math.Abs(rows[i][col]) > Math.Abs(rows[pivot][col])) pivot = i;
				}
				if (rows[pivot][col] == 0) continue;
				var swap = rows[row];
				rows[row] = rows[pivot];
				rows[pivot] = swap;

				for (var i = 0; i < n; i++)
				{
					if (i == row) continue;
					var factor = rows[i][col] / rows[row][col];
					if (factor == 0) continue;
					for (var j = col; j < n; j++) rows[i][j] -= factor * rows[row][j];
					rows[i][4] -= factor * rows[row][4];
				}
				rowOfColumn[col] = row;
				row++;
			}

			for (var col = 0; col < n; col++)
			{
				var r = rowOfColumn[col];
				if (r >= 0) k[col] = rows[r][4] / rows[r][col];
			}
			return new CubicFunction((float)k[3], (float)k[2], (float)k[1], (float)k[0]);
		}


		private readonly float a, b, c, d;
	}
}
