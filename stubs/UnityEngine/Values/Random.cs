// Stand-in for UnityEngine's Random: one seeded System.Random behind Unity's static random API, so runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random(0);

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		// a float in [0, 1], both ends included
		public static float value
		{
			get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
		}

		// min included, max included
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded (min when max <= min)
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return generator.Next(min, max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float sq = p.sqrMagnitude;
					if (sq <= 1f && sq > 1E-06f)
					{
						return p / (float)Math.Sqrt(sq);
					}
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}

		public static Quaternion rotation
		{
			get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
		}
	}
}
