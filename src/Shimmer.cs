// Renderer work (a heat-haze image effect on the camera): a plain stand-in that holds its surface and draws nothing.
using UnityEngine;

namespace TORVAVIA
{
	public class Shimmer : MonoBehaviour
	{
		/// <summary>
		/// The world position of the row above which the haze shows.
		/// </summary>
		public Vector3 SurfacePosition { get; set; }
	}
}
