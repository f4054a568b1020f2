/*
 * Loops a sprite sequence on the attached SpriteRenderer, choosing the frame from scaled time
 * since Start. Times are cumulative frame end times, which ConvertDurationsToTimes builds from
 * per-frame durations.
 */
using UnityEngine;
using System;

namespace TORVAVIA.TiledMaps
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class SpriteAnimator : MonoBehaviour
	{
		private SpriteRenderer spriteRenderer;
		private SpriteRenderer SpriteRenderer
		{
			get
			{
				return spriteRenderer ?? (spriteRenderer = GetComponent<SpriteRenderer>());
			}
		}

		[SerializeField]
		private Sprite[] sprites;
		[SerializeField]
		private float[] times;

		private float startedTime;

		public void Set(float[] times, Sprite[] sprites)
		{
			this.times = times;
			this.sprites = sprites;
		}

		void Start()
		{
			startedTime = Time.time;
		}

		void Update()
		{
			float elapsedTime = Time.time - startedTime;
			var sprite = GetSprite(elapsedTime);
			SpriteRenderer.sprite = sprite;
		}

		/// <summary>
		/// Running sum: durations {0.1, 0.2, 0.3} become end times {0.1, 0.3, 0.6}.
		/// </summary>
		public static float[] ConvertDurationsToTimes(float[] durations)
		{
			var result = new float[durations.Length];
			for (int i = 0; i < durations.Length; i++)
			{
				if (i == 0)
				{
					result[i] = durations[i];
				}
				else
				{
					result[i] = result[i - 1] + durations[i];
				}
			}
			return result;
		}

		private Sprite GetSprite(float elapsedTime)
		{
			// Wrapping by the last end time loops the cycle. With {0.1, 0.3, 0.6}, 0.8 s wraps to
			// 0.2, which is not found; its complement gives insertion point 1, the frame ending at
			// 0.3.
			elapsedTime %= times[times.Length - 1];

			int index = Array.BinarySearch(times, elapsedTime);
			if (index < 0) index = ~index;

			return sprites[index];
		}
	}
}
