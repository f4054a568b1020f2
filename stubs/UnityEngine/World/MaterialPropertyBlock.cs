// Stand-in for UnityEngine's MaterialPropertyBlock: per-renderer shader values, kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
	public class MaterialPropertyBlock
	{
		readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		public bool isEmpty { get { return m_Values.Count == 0; } }

		public void Clear()
		{
			m_Values.Clear();
		}

		public void SetColor(int nameID, Color value)
		{
			m_Values[nameID] = value;
		}

		public void SetVector(int nameID, Vector4 value)
		{
			m_Values[nameID] = value;
		}

		public void SetFloat(int nameID, float value)
		{
			m_Values[nameID] = value;
		}

		public Color GetColor(int nameID)
		{
			object value;
			return m_Values.TryGetValue(nameID, out value) && value is Color ? (Color)value : new Color(0f, 0f, 0f, 0f);
		}

		public Vector4 GetVector(int nameID)
		{
			object value;
			return m_Values.TryGetValue(nameID, out value) && value is Vector4 ? (Vector4)value : Vector4.zero;
		}

		public float GetFloat(int nameID)
		{
			object value;
			return m_Values.TryGetValue(nameID, out value) && value is float ? (float)value : 0f;
		}

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			foreach (KeyValuePair<int, object> pair in other.m_Values)
			{
				m_Values[pair.Key] = pair.Value;
			}
		}
	}
}
