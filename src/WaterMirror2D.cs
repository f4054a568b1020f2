// Renderer work (a water-reflection image effect on the camera): a plain stand-in that holds its values and draws nothing.
using UnityEngine;

namespace TORVAVIA
{
	public class WaterMirror2D : MonoBehaviour
	{
		/// <summary>
		/// The world position of the water surface; the reflection shows below it.
		/// </summary>
		public Vector3 SurfacePosition { get; set; }

		public float Alpha { get; set; }
	}
}
