// Stand-in for UnityEngine's Canvas, CanvasGroup and CanvasRenderer: settings kept, canvas nesting and the overlay render order worked out from the hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField] Camera m_Camera;
		[SerializeField] int m_SortingOrder;
		[SerializeField] bool m_OverrideSorting;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public bool overrideSorting
		{
			get { return m_OverrideSorting; }
			set { m_OverrideSorting = value; }
		}

		// The nearest active, enabled canvas above this one.
		Canvas ParentCanvas
		{
			get
			{
				for (var t = transform.parent; t != null; t = t.parent)
				{
					var canvas = t.GetComponent<Canvas>();
					if (canvas != null && canvas.isActiveAndEnabled)
					{
						return canvas;
					}
				}
				return null;
			}
		}

		public bool isRootCanvas
		{
			get { return ParentCanvas == null; }
		}

		public Canvas rootCanvas
		{
			get
			{
				var root = this;
				for (var c = ParentCanvas; c != null; c = c.ParentCanvas)
				{
					root = c;
				}
				return root;
			}
		}

		// Where this canvas's root comes in drawing among the active root canvases of its render mode: by sorting order,
		// then by hierarchy order of the loaded scenes; drawn later means higher.
		public int renderOrder
		{
			get
			{
				var root = rootCanvas;
				var roots = new List<Canvas>();
				foreach (Canvas canvas in EngineLoop.FindObjects(typeof(Canvas)))
				{
					if (canvas.isActiveAndEnabled && canvas.isRootCanvas && canvas.m_RenderMode == root.m_RenderMode)
					{
						roots.Add(canvas);
					}
				}
				int order = 0;
				int index = roots.IndexOf(root);
				for (int i = 0; i < roots.Count; i++)
				{
					var other = roots[i];
					if (other != root && (other.m_SortingOrder < root.m_SortingOrder || other.m_SortingOrder == root.m_SortingOrder && i < index))
					{
						order++;
					}
				}
				return order;
			}
		}
	}

	[DisallowMultipleComponent]
	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;
		[SerializeField] bool m_IgnoreParentGroups;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = value; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		public bool ignoreParentGroups
		{
			get { return m_IgnoreParentGroups; }
			set { m_IgnoreParentGroups = value; }
		}
	}

	// The colour that a graphic is drawn with on top of its own; nothing is drawn here.
	public sealed class CanvasRenderer : Component
	{
		// No colour-tint transition runs here, so the colour stays Unity's default white.
		public Color GetColor()
		{
			return Color.white;
		}
	}
}
