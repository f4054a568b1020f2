/*
 * Applies BillboardFlipper's decision to SpriteRenderer.flipX instead of scale, before each
 * render. The current flipX serves as the hysteresis state.
 */
using UnityEngine;

namespace TORVAVIA
{
	[RequireComponent(typeof(SpriteRenderer), typeof(BillboardRenderer))]
	public class BillboardSpriteFlipper : MonoBehaviour
	{
		SpriteRenderer spriteRenderer;
		SpriteRenderer SpriteRenderer { get { return spriteRenderer ?? (spriteRenderer = GetComponent<SpriteRenderer>()); } }

		void OnWillRenderObject()
		{
			SpriteRenderer.flipX = BillboardFlipper.ShouldFlip(SpriteRenderer.flipX, transform, Camera.current);
		}
	}
}
