/*
 * Input surface for panning the stage map. Pointer drags and the Horizontal and Vertical axes move
 * the camera's eye target across the ground plane, after its bounds are refreshed from the
 * location manager. A left click that is not part of a drag goes to the stage. Every button
 * handler returns false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages
{
	public class DragArea : KeyBindBase, IDragHandler, IPointerDownHandler, IPointerClickHandler
	{
		public Vector2 PointerPosition { get; protected set; }

		public override bool IsInterceptor { get { return false; } }

		public void OnPointerClick(PointerEventData ped)
		{
			if (ped.button == PointerEventData.InputButton.Right)
				return;
			if (ped.dragging)
				return;

			SelectStage.Instance.OnClick();
		}

		public void OnPointerDown(PointerEventData ped)
		{
			PointerPosition = ped.position;
		}

		public void OnDrag(PointerEventData ped)
		{
			// Both the current and the previous pointer positions are projected onto the ground,
			// so the view moves by the ground distance covered. Negating the result makes the map
			// follow the pointer.
			var delta = GetFieldPosition(ped.position) - GetFieldPosition(ped.position - ped.delta);
			MoveAdd(-delta);
			PointerPosition = ped.position;
		}

		void MoveAdd(Vector3 delta)
		{
			SelectStage.Instance.EyeTarget.Bounds = SelectStage.Instance.LocationManager.Bounds;
			SelectStage.Instance.EyeTarget.MoveAdd(delta);
		}

		public static Vector3 GetFieldPosition(Vector2 screenPos)
		{
			var ray = SelectStage.Instance.EyeTarget.Camera.ScreenPointToRay(screenPos);
			// This intersects the camera ray with the plane y = 0. For example, origin (0,10,0)
			// and direction (0,-1,1) give x = 0 and z = -1/-1*10 + 0 = 10.
			var x = -ray.direction.x / ray.direction.y * ray.origin.y + ray.origin.x;
			var z = -ray.direction.z / ray.direction.y * ray.origin.y + ray.origin.z;
			return new Vector3(x, 0, z);
		}

		public override bool OnButtonDown(string button)
		{
			return false;
		}

		public override bool OnButtonUp(string button)
		{
			return false;
		}

		public override bool OnButton(string button, float axisPosition)
		{
			if (button == "Horizontal")
			{
				var x = axisPosition * Time.deltaTime * 10;
				var delta = SelectStage.Instance.EyeTarget.Camera.transform.TransformDirection(new Vector3(x, 0, 0));
				delta.y = 0;
				MoveAdd(delta);
			}
			if (button == "Vertical")
			{
				var z = axisPosition * Time.deltaTime * 10;
				var delta = SelectStage.Instance.EyeTarget.Camera.transform.TransformDirection(new Vector3(0, 0, z));
				delta.y = 0;
				MoveAdd(delta);
			}
			return false;
		}
	}
}
