/*
 * Turns pointer input on the battle field into submit, cancel and move callbacks and into camera
 * panning. Enable stores the battle and wraps the given actions as listeners on the serialized
 * events, and Disable removes them; listeners from repeated Enable calls accumulate until Disable.
 * Drags and scrolling move Battle.EyeTarget. Clicks and per-frame mouse movement update
 * PointerPosition, which CurrentCell maps to a field cell. When enableLongTap is set, press
 * duration drives the long-tap gauge and chooses between submit and move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace TORVAVIA.Battles
{
	[RequireComponent(typeof(Modal))]
	public class BattleFieldClickEvent : MonoBehaviour, IPointerClickHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler, IScrollHandler
	{
		Modal Modal => modal ?? (modal = GetComponent<Modal>());
		Modal modal;

		public Vector2 PointerPosition { get; protected set; }

		[SerializeField] UnityEvent onSubmit;
		[SerializeField] UnityEvent onCancel;
		[SerializeField] UnityEvent onMove;

		Battle Battle { get; set; }

		public void Enable(Battle battle, System.Action onSubmit, System.Action onCancel, System.Action onMove, HashSet<Point2> longTappableCells, bool enableLongTap)
		{
			this.Battle = battle;
			Modal.enabled = true;
			if(onSubmit != null) this.onSubmit.AddListener(() => { onSubmit(); });
			if(onCancel != null) this.onCancel.AddListener(() => { onCancel(); });
			if(onMove != null) this.onMove.AddListener(() => { onMove(); });
			tapping = false;
			this.longTappableCells = longTappableCells;
			this.enableLongTap = false;
		}

		public void Disable()
		{
			Modal.enabled = false;
			onSubmit.RemoveAllListeners();
			onCancel.RemoveAllListeners();
			onMove.RemoveAllListeners();
		}

		public void OnPointerDown(PointerEventData ped)
		{
			if(ped.button != PointerEventData.InputButton.Left) return;
			PointerPosition = ped.position;
			pointerDownTime = Time.realtimeSinceStartup;
			tapping = true;
		}

		public void OnDrag(PointerEventData ped)
		{
			if(ped.button != PointerEventData.InputButton.Left) return;
			// This is the field-plane delta between the current and previous pointer positions;
			// subtracting it keeps the grabbed field point under the pointer.
			var move = GetFieldPosition(ped.position) - GetFieldPosition(ped.position - ped.delta);
			Battle.EyeTarget.MoveAdd(-move);
			PointerPosition = ped.position;
			tapping = false;
		}

		public void OnScroll(PointerEventData eventData)
		{
			var offset = -eventData.scrollDelta.y;
			// A scrollDelta.y of -1 moves the eye target +4 along x.
			Battle.EyeTarget.MoveAdd(new Vector3(offset * 4f, 0f, 0f));
		}

		public void OnPointerClick(PointerEventData ped)
		{
			// A release that ends a drag counts as panning, not as a click.
			if(ped.dragging) return;
			if(ped.button != PointerEventData.InputButton.Left) return;
			PointerPosition = ped.position;

			if(enableLongTap)
			{
				var dif = Time.realtimeSinceStartup - pointerDownTime;
				// A press held longer than LongTapDuration submits; a shorter press only counts as
				// a move.
				if(dif > LongTapDuration) onSubmit.Invoke();
				else onMove.Invoke();
			}
			else
			{
				onSubmit.Invoke();
			}
		}

		void Update()
		{
			// Any mouse movement, even without a press, refreshes PointerPosition and fires onMove
			// in each frame where the position changed.
			if(PointerPosition != new Vector2(Input.mousePosition.x, Input.mousePosition.y))
			{
				PointerPosition = Input.mousePosition;
				onMove.Invoke();
			}

			if(enableLongTap)
			{
				var cell = CurrentCell;
				if(cell != null && tapping && longTappableCells.Contains(cell.Value))
				{
					var dif = Time.realtimeSinceStartup - pointerDownTime;
					// The gauge fills from 0 to 1 over LongTapDuration, so a 0.25 s press shows
					// 0.5, and only while pressing on a long-tappable cell.
					LongTapImage.Instance.SetValue(Mathf.Clamp01(dif / LongTapDuration));
				}
				else
				{
					LongTapImage.Instance.SetValue(0f);
				}
			}
		}

		public Point2? CurrentCell
		{
			get
			{
				Point2 cell;
				if(TryGetCell(PointerPosition, out cell)) return cell;
				return null;
			}
		}

		float pointerDownTime = 0f;
		bool tapping = false;
		HashSet<Point2> longTappableCells;
		bool enableLongTap;
		const float LongTapDuration = 0.5f;

		static Vector3 GetFieldPosition(Vector2 screenPos)
		{
			var ray = Camera.main.ScreenPointToRay(screenPos);
			// Intersects the camera ray with the z = 0 plane using t = -origin.z / direction.z, so
			// origin (0,0,-10) with direction (0.1,0,1) gives x = 1.
			var x = (-ray.direction.x / ray.direction.z) * ray.origin.z + ray.origin.x;
			var y = (-ray.direction.y / ray.direction.z) * ray.origin.z + ray.origin.y;
			return new Vector3(x, y);
		}

		bool TryGetCell(Vector2 screenPos, out Point2 result)
		{
			var pos = GetFieldPosition(screenPos);
			// This uses the singleton Battle.Instance, not the Battle passed to Enable.
			return Battle.Instance.BattleField.TryFindCellCollision(pos, out result);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if(eventData.button != PointerEventData.InputButton.Left) return;
			tapping = false;
		}
	}
}
