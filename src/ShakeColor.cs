// Renderer work (a colour-shake image effect on the camera): a plain stand-in that holds its intensity and draws nothing.
using UnityEngine;

namespace TORVAVIA
{
	public class ShakeColor : MonoBehaviour
	{
		float startIntensity;
		float duration;
		float elapsed;

		/// <summary>
		/// The current intensity: the value given to Set, easing out to 0 over its duration.
		/// </summary>
		public float Intensity { get; private set; }

		public void Set(float intensity, float duration)
		{
			this.startIntensity = intensity;
			this.duration = duration;
			this.elapsed = 0f;
			this.Intensity = duration > 0f ? intensity : 0f;
		}

		void Update()
		{
			if (Intensity <= 0f)
			{
				return;
			}
			elapsed += Time.deltaTime;
			var rest = 1f - Mathf.Clamp01(elapsed / duration);
			Intensity = startIntensity * rest * rest;
		}
	}
}
