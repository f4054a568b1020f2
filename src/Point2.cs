using System;


namespace TORVAVIA
{
	/// <summary>
	/// A cell on the grid. x grows to the right and y upwards.
	/// </summary>
	public struct Point2 : IEquatable<Point2>
	{
		public int x;
		public int y;


		public Point2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}


		public static Point2 zero { get { return new Point2(0, 0); } }
		public static Point2 one { get { return new Point2(1, 1); } }
		public static Point2 Up { get { return new Point2(0, 1); } }
		public static Point2 Down { get { return new Point2(0, -1); } }
		public static Point2 Left { get { return new Point2(-1, 0); } }
		public static Point2 Right { get { return new Point2(1, 0); } }

		/// <summary>
		/// The four axis unit vectors: right, up, left, down.
		/// </summary>
		public static Point2[] Directions
		{
			get { return new[] { Right, Up, Left, Down }; }
		}


		public static int Dot(Point2 a, Point2 b)
		{
			return a.x * b.x + a.y * b.y;
		}


		/// <summary>
		/// The z of the 3D cross product: positive when b lies counterclockwise of a.
		/// </summary>
		public static int Cross(Point2 a, Point2 b)
		{
			return a.x * b.y - a.y * b.x;
		}


		/// <summary>
		/// Multiplies v by rotation as complex numbers (x + iy): rotating (1, 0) by (1, 1) gives
		/// (1, 1), and by (0, 1) a quarter turn counterclockwise.
		/// </summary>
		public static Point2 Rotate(Point2 v, Point2 rotation)
		{
			return new Point2(v.x * rotation.x - v.y * rotation.y, v.x * rotation.y + v.y * rotation.x);
		}


		/// <summary>
		/// The Manhattan distance.
		/// </summary>
		public static int GetRightAngledRouteDistance(Point2 a, Point2 b)
		{
			return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
		}


		public static Point2 operator +(Point2 a, Point2 b)
		{
			return new Point2(a.x + b.x, a.y + b.y);
		}


		public static Point2 operator -(Point2 a, Point2 b)
		{
			return new Point2(a.x - b.x, a.y - b.y);
		}


		public static Point2 operator *(Point2 a, int b)
		{
			return new Point2(a.x * b, a.y * b);
		}


		public static bool operator ==(Point2 a, Point2 b)
		{
			return a.x == b.x && a.y == b.y;
		}


		public static bool operator !=(Point2 a, Point2 b)
		{
			return !(a == b);
		}


		public bool Equals(Point2 other)
		{
			return this == other;
		}


		public override bool Equals(object obj)
		{
			return obj is Point2 && this == (Point2)obj;
		}


		public override int GetHashCode()
		{
			return x * 397 ^ y;
		}


		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
