using System.Collections.Generic;
using UnityEngine;


namespace TORVAVIA
{
	/// <summary>
	/// Holds rects and finds the ones that contain a point.
	/// </summary>
	public class RectContainer
	{
		public void Add(Rect rect)
		{
			rects.Add(rect);
		}


		/// <summary>
		/// Every rect that contains the point (min edges in, max edges out, as Rect.Contains),
		/// in the order added.
		/// </summary>
		public List<Rect> Find(Vector2 point)
		{
			return rects.FindAll(a => a.Contains(point));
		}


		private readonly List<Rect> rects = new List<Rect>();
	}
}
