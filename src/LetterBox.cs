/*
 * Slides a top and a bottom bar between hidden and shown positions, each given by a marker
 * RectTransform. Show and Hide tween both bars toward the markers' world positions with the same
 * settings. HideAtOnce stops the tweens and snaps both bars to their hide markers.
 */
using UnityEngine;

namespace TORVAVIA
{
	public class LetterBox : MonoBehaviour
	{
		[SerializeField]
		RectTransform top;
		[SerializeField]
		RectTransform topHidePosition;
		[SerializeField]
		RectTransform topShowPosition;

		[SerializeField]
		RectTransform bottom;
		[SerializeField]
		RectTransform bottomHidePosition;
		[SerializeField]
		RectTransform bottomShowPosition;

		public void Show()
		{
			Tween.Move(top.gameObject, 0.5f, true)
				.To(topShowPosition.position);
			Tween.Move(bottom.gameObject, 0.5f, true)
				.To(bottomShowPosition.position);
		}

		public void Hide()
		{
			Tween.Move(top.gameObject, 0.5f, true)
				.To(topHidePosition.position);
			Tween.Move(bottom.gameObject, 0.5f, true)
				.To(bottomHidePosition.position);
		}

		public void HideAtOnce()
		{
			// Tweens are stopped first so that none moves a bar after it is snapped.
			Tween.Stop(top.gameObject);
			Tween.Stop(bottom.gameObject);
			top.position = topHidePosition.position;
			bottom.position = bottomHidePosition.position;
		}
	}
}
