// Stand-in for uGUI's mesh data and effects: UIVertex, VertexHelper, IMeshModifier, BaseMeshEffect and Shadow, working on the vertex lists as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Unity's UIVertex also carries uv2 and uv3, which simpleVert sets to zero; this stub has only
	/// uv0 and uv1.
	/// </summary>
	[Serializable]
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = Vector3.back,
			tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
			uv1 = Vector2.zero
		};
	}

	// A mesh under construction: vertices and the triangle list that indexes them.
	public class VertexHelper : IDisposable
	{
		/// <summary>
		/// Unity's VertexHelper can also be built from a Mesh and can write itself into one with
		/// FillMesh; this stub only holds the vertex and index lists.
		/// </summary>
		readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount { get { return m_Vertices.Count; } }
		public int currentIndexCount { get { return m_Indices.Count; } }

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			var vertex = UIVertex.simpleVert;
			vertex.position = position;
			vertex.color = color;
			vertex.uv0 = uv0;
			m_Vertices.Add(vertex);
		}

		public void AddVert(UIVertex v)
		{
			m_Vertices.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i)
		{
			vertex = m_Vertices[i];
		}

		public void SetUIVertex(UIVertex vertex, int i)
		{
			m_Vertices[i] = vertex;
		}

		// The stream takes the place of the mesh (as CanvasRenderer.SplitUIVertexStreams does): each three
		// vertices are one triangle.
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null)
			{
				return;
			}
			Clear();
			for (int i = 0; i < verts.Count; i++)
			{
				m_Vertices.Add(verts[i]);
				m_Indices.Add(i);
			}
		}

		// The triangles as a stream, one vertex per index; the list is emptied first.
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (var index in m_Indices)
			{
				stream.Add(m_Vertices[index]);
			}
		}

		public void Dispose()
		{
			Clear();
		}
	}

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		Graphic m_Graphic;

		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
				{
					m_Graphic = GetComponent<Graphic>();
				}
				return m_Graphic;
			}
		}

		protected override void OnEnable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		protected override void OnDisable()
		{
			if (graphic != null)
			{
				graphic.SetVerticesDirty();
			}
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		const float kMaxEffectDistance = 600f;

		[SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] Vector2 m_EffectDistance = new Vector2(1f, -1f);
		[SerializeField] bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get { return m_EffectColor; }
			set
			{
				m_EffectColor = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set
			{
				value.x = Mathf.Clamp(value.x, -kMaxEffectDistance, kMaxEffectDistance);
				value.y = Mathf.Clamp(value.y, -kMaxEffectDistance, kMaxEffectDistance);
				if (m_EffectDistance == value)
				{
					return;
				}
				m_EffectDistance = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		public bool useGraphicAlpha
		{
			get { return m_UseGraphicAlpha; }
			set
			{
				m_UseGraphicAlpha = value;
				if (graphic != null)
				{
					graphic.SetVerticesDirty();
				}
			}
		}

		// Appends an untouched copy of verts[start, end) and turns the originals into the shadow: moved by (x, y)
		// and given the colour (its alpha scaled by each vertex's own when useGraphicAlpha).
		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			int needed = verts.Count + end - start;
			if (verts.Capacity < needed)
			{
				verts.Capacity = needed;
			}
			for (int i = start; i < end; ++i)
			{
				var vt = verts[i];
				verts.Add(vt);
				var v = vt.position;
				v.x += x;
				v.y += y;
				vt.position = v;
				var newColor = color;
				if (m_UseGraphicAlpha)
				{
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				}
				vt.color = newColor;
				verts[i] = vt;
			}
		}

		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
			{
				return;
			}
			var output = new List<UIVertex>();
			vh.GetUIVertexStream(output);
			ApplyShadow(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}
}
