// Stand-in for UnityEngine's AnimationCurve and Keyframe: a list of keys kept sorted by time (not evaluated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			this.inTangent = 0f;
			this.outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			foreach (Keyframe key in keys)
			{
				AddKey(key);
			}
		}

		public int length { get { return m_Keys.Count; } }

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys.Clear();
				foreach (Keyframe key in value)
				{
					AddKey(key);
				}
			}
		}

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		// returns the new key's index, or -1 when a key already sits at that time
		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < key.time)
			{
				index++;
			}
			if (index < m_Keys.Count && m_Keys[index].time == key.time)
			{
				return -1;
			}
			m_Keys.Insert(index, key);
			return index;
		}

		public void RemoveKey(int index)
		{
			m_Keys.RemoveAt(index);
		}
	}
}
