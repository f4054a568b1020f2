// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, pointer event data, the handler interfaces, and PointerInput, which the host calls to send pointer events.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		public int pixelDragThreshold = 5;

		// The first enabled one, as in Unity.
		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => s == null);
				return systems.Count > 0 ? systems[0] : null;
			}
		}

		protected override void OnEnable()
		{
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public EventSystem eventSystem { get; private set; }
		public bool used { get; private set; }

		public void Use()
		{
			used = true;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public bool useDragThreshold { get; set; } = true;
		public int clickCount { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IInitializePotentialDragHandler : IEventSystemHandler
	{
		void OnInitializePotentialDrag(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public interface IScrollHandler : IEventSystemHandler
	{
		void OnScroll(PointerEventData eventData);
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	/// <summary>
	/// The host's pointer: sends events to a named object as Unity's input module does once its raycast has hit
	/// that object. Down, up, click, drag and scroll go to the components of the nearest object, this one or an
	/// ancestor, that has an active handler of that interface (ExecuteEvents.ExecuteHierarchy); enter and exit go to
	/// every handler from the object up to the nearest ancestor shared with the object hovered before. Nothing
	/// is sent to an object that a raycast could not hit: inactive, with Graphics of which none is an enabled
	/// raycast target, or under an enabled CanvasGroup that does not block raycasts. A handler's exception is
	/// logged and the others still run. The methods return the object that received the event, or null.
	/// </summary>
	public static class PointerInput
	{
		static GameObject hovered;

		public static GameObject Hovered { get { return hovered == null ? null : hovered; } }

		public static void Enter(GameObject go)
		{
			if (!CanBeHit(go))
			{
				go = null;
			}
			var previous = Hovered;
			if (previous == go)
			{
				return;
			}
			var common = CommonAncestor(previous, go);
			var data = New(Input.mousePosition, PointerEventData.InputButton.Left);
			data.pointerEnter = go;
			for (var t = previous == null ? null : previous.transform; t != null && t != common; t = t.parent)
			{
				Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit(d));
			}
			hovered = go;
			for (var t = go == null ? null : go.transform; t != null && t != common; t = t.parent)
			{
				Execute<IPointerEnterHandler>(t.gameObject, data, (h, d) => h.OnPointerEnter(d));
			}
		}

		public static void Exit(GameObject go)
		{
			if (go == null)
			{
				return;
			}
			if (Hovered != null && Hovered.transform.IsChildOf(go.transform))
			{
				hovered = null;
			}
			var data = New(Input.mousePosition, PointerEventData.InputButton.Left);
			for (var t = go.transform; t != null; t = t.parent)
			{
				Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit(d));
			}
		}

		public static GameObject Down(GameObject go, Vector2 position, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
		{
			var data = New(position, button);
			data.pressPosition = position;
			data.eligibleForClick = true;
			return CanBeHit(go) ? ExecuteHierarchy<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d)) : null;
		}

		public static GameObject Up(GameObject go, Vector2 position, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
		{
			var data = New(position, button);
			data.pressPosition = position;
			return CanBeHit(go) ? ExecuteHierarchy<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d)) : null;
		}

		public static GameObject Click(GameObject go, Vector2 position, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
		{
			var data = New(position, button);
			data.pressPosition = position;
			data.clickCount = 1;
			return CanBeHit(go) ? ExecuteHierarchy<IPointerClickHandler>(go, data, (h, d) => h.OnPointerClick(d)) : null;
		}

		public static GameObject Scroll(GameObject go, Vector2 delta)
		{
			var data = New(Input.mousePosition, PointerEventData.InputButton.Left);
			data.scrollDelta = delta;
			return CanBeHit(go) ? ExecuteHierarchy<IScrollHandler>(go, data, (h, d) => h.OnScroll(d)) : null;
		}

		/// <summary>
		/// A whole drag, as Unity's input module runs it: press at the mouse position (pointer down, initialize
		/// potential drag), one move by delta that leaves the mouse there (begin drag and drag once it passes the
		/// EventSystem's drag threshold; a pressed object other than the dragged one gets pointer up and no click),
		/// release (pointer up, click if still eligible, with dragging true; end drag). Returns the dragged object,
		/// or null when no object takes drags (then the press and release still go out).
		/// </summary>
		public static GameObject Drag(GameObject go, Vector2 delta, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
		{
			if (!CanBeHit(go))
			{
				return null;
			}
			Vector2 start = Input.mousePosition;
			var data = New(start, button);
			data.pressPosition = start;
			data.eligibleForClick = true;
			var press = ExecuteHierarchy<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d)) ?? GetEventHandler<IPointerClickHandler>(go);
			var drag = GetEventHandler<IDragHandler>(go);
			data.pointerPress = press;
			data.pointerDrag = drag;
			if (drag != null)
			{
				Execute<IInitializePotentialDragHandler>(drag, data, (h, d) => h.OnInitializePotentialDrag(d));
			}

			data.position = start + delta;
			data.delta = delta;
			Input.mousePosition = data.position;
			var system = EventSystem.current;
			float threshold = system == null ? 5f : system.pixelDragThreshold;
			if (drag != null && (!data.useDragThreshold || delta.sqrMagnitude >= threshold * threshold))
			{
				Execute<IBeginDragHandler>(drag, data, (h, d) => h.OnBeginDrag(d));
				data.dragging = true;
				if (press != drag)
				{
					Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp(d));
					data.eligibleForClick = false;
					data.pointerPress = press = null;
				}
				Execute<IDragHandler>(drag, data, (h, d) => h.OnDrag(d));
			}

			data.delta = Vector2.zero;
			Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp(d));
			if (press != null && data.eligibleForClick && press == GetEventHandler<IPointerClickHandler>(go))
			{
				data.clickCount = 1;
				Execute<IPointerClickHandler>(press, data, (h, d) => h.OnPointerClick(d));
			}
			data.eligibleForClick = false;
			data.pointerPress = null;
			if (drag != null && data.dragging)
			{
				Execute<IEndDragHandler>(drag, data, (h, d) => h.OnEndDrag(d));
			}
			data.dragging = false;
			data.pointerDrag = null;
			return drag;
		}

		static PointerEventData New(Vector2 position, PointerEventData.InputButton button)
		{
			return new PointerEventData(EventSystem.current) { position = position, button = button, pointerEnter = Hovered };
		}

		// What Unity's GraphicRaycaster lets through, short of the position test.
		static bool CanBeHit(GameObject go)
		{
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			var graphics = go.GetComponents<Graphic>();
			if (graphics.Length > 0 && !Array.Exists(graphics, g => g.isActiveAndEnabled && g.raycastTarget))
			{
				return false;
			}
			for (var t = go.transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
					{
						continue;
					}
					if (!group.blocksRaycasts)
					{
						return false;
					}
					stop |= group.ignoreParentGroups;
				}
				if (stop)
				{
					break;
				}
			}
			return true;
		}

		static Transform CommonAncestor(GameObject a, GameObject b)
		{
			if (a == null || b == null)
			{
				return null;
			}
			for (var t = a.transform; t != null; t = t.parent)
			{
				if (b.transform.IsChildOf(t))
				{
					return t;
				}
			}
			return null;
		}

		// The nearest object, this one or an ancestor, with a handler that may get the event.
		public static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
		{
			for (var t = root == null ? null : root.transform; t != null; t = t.parent)
			{
				foreach (var component in t.gameObject.components)
				{
					if (component is T && ShouldSendTo(component))
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		static GameObject ExecuteHierarchy<T>(GameObject root, PointerEventData data, Action<T, PointerEventData> send) where T : class, IEventSystemHandler
		{
			var handler = GetEventHandler<T>(root);
			Execute(handler, data, send);
			return handler;
		}

		static void Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> send) where T : class, IEventSystemHandler
		{
			if (go == null)
			{
				return;
			}
			foreach (var component in go.components.ToArray())
			{
				if (component is T && ShouldSendTo(component))
				{
					try
					{
						send((T)(object)component, data);
					}
					catch (Exception e)
					{
						Debug.LogException(e, component);
					}
				}
			}
		}

		static bool ShouldSendTo(Component component)
		{
			var behaviour = component as Behaviour;
			return !component.destroyed && (behaviour == null || behaviour.isActiveAndEnabled);
		}
	}
}
