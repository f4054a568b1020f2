// Stand-in for AsPerSpec's CarouselToggler: a horizontal ScrollRect of toggles that centers the toggle that is on, and after a drag turns on the toggle nearest the center.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AsPerSpec
{
	/// <summary>
	/// The toggles are the children of the ScrollRect's content, in sibling order, laid out in
	/// one row of equal steps, so the toggle at index i of n is centered at the horizontal
	/// normalized position i / (n - 1).
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class CarouselToggler : MonoBehaviour, IInitializePotentialDragHandler, IEndDragHandler
	{
		private ScrollRect scrollRect;

		private ScrollRect ScrollRect
		{
			get
			{
				if (scrollRect == null)
				{
					scrollRect = GetComponent<ScrollRect>();
				}
				return scrollRect;
			}
		}

		/// <summary>
		/// Scrolls so that the toggle that is on sits in the center. Nothing happens when no
		/// toggle is on.
		/// </summary>
		public void CenterOnToggled()
		{
			Toggle[] toggles = GetToggles();
			for (int i = 0; i < toggles.Length; i++)
			{
				if (toggles[i].isOn)
				{
					SetHorizontalPosition(toggles.Length > 1 ? (float)i / (toggles.Length - 1) : 0.0f);
					return;
				}
			}
		}

		public void OnInitializePotentialDrag(PointerEventData eventData)
		{
		}

		/// <summary>
		/// Turns on the toggle nearest the center where the drag left the content, and centers it.
		/// </summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			Toggle[] toggles = GetToggles();
			if (toggles.Length == 0)
			{
				return;
			}
			float position = Mathf.Clamp01(ScrollRect.normalizedPosition.x);
			int index = Mathf.RoundToInt(position * (toggles.Length - 1));
			toggles[index].isOn = true;
			CenterOnToggled();
		}

		private Toggle[] GetToggles()
		{
			var toggles = new List<Toggle>();
			foreach (Transform child in ScrollRect.content)
			{
				Toggle toggle = child.GetComponent<Toggle>();
				if (toggle != null && child.gameObject.activeSelf)
				{
					toggles.Add(toggle);
				}
			}
			return toggles.ToArray();
		}

		private void SetHorizontalPosition(float position)
		{
			ScrollRect.normalizedPosition = new Vector2(position, ScrollRect.normalizedPosition.y);
		}
	}
}
