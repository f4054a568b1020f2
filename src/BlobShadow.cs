/*
 * Before each render, fades the shadow by its parent's height and pins it to world y = 0. Alpha is
 * the original alpha at height 0 and falls linearly to zero at height 2 and above. For example, a
 * parent at y = 1 gives half the original alpha.
 */
using UnityEngine;

namespace TORVAVIA
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class BlobShadow : MonoBehaviour
	{
		Color originalColor;
		SpriteRenderer spriteRenderer;

		void OnWillRenderObject()
		{
			float groundY = transform.parent.position.y;
			float visibility = Mathf.Clamp01(Mathf.InverseLerp(2f, 0f, groundY));
			// The renderer is fetched first, so the original color is captured before it is read.
			var shadowRenderer = SpriteRenderer;
			Color newColor = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a * visibility);
			shadowRenderer.color = newColor;

			Vector3 pos = transform.position;
			pos.y = 0f;
			transform.position = pos;
		}

		SpriteRenderer SpriteRenderer
		{
			get
			{
				if (!spriteRenderer)
				{
					spriteRenderer = GetComponent<SpriteRenderer>();
					// The original color is captured only once, so each frame's fade scales the
					// authored alpha rather than the previously faded one.
					originalColor = spriteRenderer.color;
				}
				return spriteRenderer;
			}
		}
	}
}
