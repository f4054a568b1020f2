// Stand-in for UnityEngine's LineRenderer: a line's points and width curve, kept; nothing is drawn.
using System;

namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
		[SerializeField] AnimationCurve m_WidthCurve = new AnimationCurve(new Keyframe(0f, 1f));
		[SerializeField] bool m_UseWorldSpace = true;

		public int positionCount
		{
			get { return m_Positions.Length; }
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				Array.Resize(ref m_Positions, value);
			}
		}

		public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }

		// the renderer keeps its own copy of the curve
		public AnimationCurve widthCurve
		{
			get { return new AnimationCurve(m_WidthCurve.keys); }
			set { m_WidthCurve = new AnimationCurve(value.keys); }
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				return Vector3.zero;
			}
			return m_Positions[index];
		}

		// sets as many points as both the array and positionCount hold
		public void SetPositions(Vector3[] positions)
		{
			int count = Math.Min(positions.Length, m_Positions.Length);
			Array.Copy(positions, m_Positions, count);
		}

		public int GetPositions(Vector3[] positions)
		{
			int count = Math.Min(positions.Length, m_Positions.Length);
			Array.Copy(m_Positions, positions, count);
			return count;
		}
	}
}
