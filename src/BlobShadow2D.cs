/*
 * Casts a 2D ray straight down from the parent before each render. On a hit, it moves the shadow
 * to the hit point and fades it by the ray distance. For example, a distance of 0.5 gives 0.75 of
 * the original alpha, and 2 or more gives zero. With no hit, position and color stay as they were.
 */
using UnityEngine;

namespace TORVAVIA
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class BlobShadow2D : MonoBehaviour
	{
		Color originalColor;
		SpriteRenderer spriteRenderer;

		void OnWillRenderObject()
		{
			var rayCastInfo = Physics2D.Raycast(transform.parent.position, new Vector2(0f, -1f));
			if (rayCastInfo.collider)
			{
				transform.position = rayCastInfo.point;
				float visibility = Mathf.Clamp01(Mathf.InverseLerp(2f, 0f, rayCastInfo.distance));
				// The renderer is fetched first, so the original color is captured before it is read.
				var shadowRenderer = SpriteRenderer;
				Color newColor = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a * visibility);
				shadowRenderer.color = newColor;
			}
		}

		SpriteRenderer SpriteRenderer
		{
			get
			{
				if (!spriteRenderer)
				{
					spriteRenderer = GetComponent<SpriteRenderer>();
					// Captured on first access only, so the fade is always computed from the
					// authored color.
					originalColor = spriteRenderer.color;
				}
				return spriteRenderer;
			}
		}
	}
}
