// Renderer work (a zoom image effect on the camera): a plain stand-in that holds its area and draws nothing.
using UnityEngine;

namespace TORVAVIA
{
	public class Zoom : MonoBehaviour
	{
		/// <summary>
		/// The shown part of the screen as a normalized viewport rect.
		/// </summary>
		public Rect Area { get; private set; } = new Rect(0f, 0f, 1f, 1f);

		public void Set(Rect area)
		{
			Area = area;
		}
	}
}
