// Stand-in for uGUI's Graphic, MaskableGraphic, Image and Text: state only, nothing is drawn; Text measures a character as fontSize wide.
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		// Set when the mesh would be rebuilt before the next render; nothing renders here.
		internal bool verticesDirty;

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color != value)
				{
					m_Color = value;
					SetVerticesDirty();
				}
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				var found = GetComponent<CanvasRenderer>();
				return found != null ? found : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		// The nearest active, enabled Canvas on this object or above it.
		public Canvas canvas
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var found = t.GetComponent<Canvas>();
					if (found != null && found.isActiveAndEnabled)
					{
						return found;
					}
				}
				return null;
			}
		}

		public virtual void SetAllDirty()
		{
			SetVerticesDirty();
		}

		public virtual void SetVerticesDirty()
		{
			verticesDirty = true;
		}

		// Placeholder art has no pixel size, so there is no native size to take.
		public virtual void SetNativeSize()
		{
		}

		// Unity's default mesh: one quad over the rect, in the graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			var r = rectTransform.rect;
			Color32 color32 = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		protected override void OnEnable()
		{
			SetAllDirty();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		[SerializeField] bool m_Maskable = true;

		public bool maskable
		{
			get { return m_Maskable; }
			set { m_Maskable = value; }
		}
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite != value)
				{
					m_Sprite = value;
					SetAllDirty();
				}
			}
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				value = Mathf.Clamp01(value);
				if (m_FillAmount != value)
				{
					m_FillAmount = value;
					SetVerticesDirty();
				}
			}
		}
	}

	public class Text : MaskableGraphic
	{
		static readonly Regex richTextTags = new Regex("</?(b|i|size|color|material)(=[^>]*)?>");

		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] bool m_RichText = true;
		[SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
		[SerializeField] string m_Text = "";

		public virtual string text
		{
			get { return m_Text ?? ""; }
			set
			{
				value = value ?? "";
				if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
				}
			}
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; SetAllDirty(); }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetAllDirty(); }
		}

		public bool supportRichText
		{
			get { return m_RichText; }
			set { m_RichText = value; SetAllDirty(); }
		}

		public HorizontalWrapMode horizontalOverflow
		{
			get { return m_HorizontalOverflow; }
			set { m_HorizontalOverflow = value; SetAllDirty(); }
		}

		// The widest line, unwrapped as in Unity, with each character (rich-text tags left out) fontSize wide.
		public virtual float preferredWidth
		{
			get
			{
				var shown = m_RichText ? richTextTags.Replace(text, "") : text;
				int widest = 0;
				foreach (var line in shown.Split('\n'))
				{
					widest = Mathf.Max(widest, line.TrimEnd('\r').Length);
				}
				return widest * m_FontSize;
			}
		}
	}
}
