/*
 * A serializable range shape with min and max distances, whose GetMax widens some shapes by a
 * range status.
 */
using UnityEngine;

namespace TORVAVIA
{
	[System.Serializable]
	public class Area
	{
		[SerializeField] private AreaType type;
		[SerializeField] private int max;
		[SerializeField] private float min;

		public Area(AreaType type, int max, float min)
		{
			this.type = type;
			this.max = max;
			this.min = min;
		}

		public AreaType Type
		{
			get { return type; }
		}

		public float Min
		{
			get { return min; }
		}

		/// <summary>
		/// Only these five shapes add rangeStatus; max 3 with status 2 gives 5 for Cone but stays 3
		/// for any other shape.
		/// </summary>
		public int GetMax(int rangeStatus)
		{
			if(Type == AreaType.Cone || Type == AreaType.ThickCone || Type == AreaType.ThinCone || Type == AreaType.DistanceFromSubject || Type == AreaType.HorizontalLine)
			{
				return max + rangeStatus;
			}

			return max;
		}
	}
}
