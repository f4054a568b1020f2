// Renderer work (a grayscale image effect on the camera): a plain stand-in that holds its intensity and draws nothing.
using UnityEngine;

namespace TORVAVIA
{
	public class Grayscale : MonoBehaviour
	{
		EasingValue intensity;

		/// <summary>
		/// 0 is full colour, 1 is full grayscale; callers ease it.
		/// </summary>
		public EasingValue Intensity
		{
			get
			{
				if (intensity == null)
				{
					intensity = new EasingValue();
					intensity.JumpTo(0f);
				}
				return intensity;
			}
		}
	}
}
