/*
 * Mirrors an object by setting localScale to (-1,1,1) or (1,1,1) before each render, based on the
 * camera's angle to the parent's forward. The ±15 degree threshold keeps the object from
 * flickering between states near the edge. Any other scale on this transform is overwritten.
 */
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Propagating instead of flipping collider and renderer.
	/// </summary>
	public class BillboardFlipper : MonoBehaviour
	{
		const float threshold = 15f;

		bool IsFlipping { get { return Mathf.Sign(transform.localScale.x) < 0f; } }

		void OnWillRenderObject()
		{
			if (ShouldFlip(IsFlipping, transform, Camera.current)) {
				transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			else {
				transform.localScale = Vector3.one;
			}
		}

		public static bool ShouldFlip(bool flippingNow, Transform transform, Camera camera)
		{
			Vector3 parentForward = transform.parent.forward;
			Vector3 toCameraVec = Vector3.Cross(camera.transform.forward, transform.parent.up);
			float angle = Vector3.Angle(toCameraVec, parentForward);
			// Flipping starts at an angle of 75 or less and ends above 105. For example, at 80 an
			// unflipped object stays unflipped and a flipped one stays flipped.
			float c = flippingNow ? +1f : -1f;
			if (angle > 90f + (c * threshold)) {
				return false;
			}
			return true;
		}
	}
}
