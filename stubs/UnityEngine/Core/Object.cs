// Stand-in for UnityEngine.Object: names, fake null (a destroyed object equals null), Instantiate, Destroy at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;

		string m_Name = "";
		int m_InstanceId;
		internal bool destroyed;

		public Object()
		{
			// IDs count up from 1 in creation order for every object here; Unity gives objects
			// made at run time negative IDs.
			m_InstanceId = nextInstanceId++;
		}

		/// <summary>
		/// Reading or setting the name of a destroyed object still works in this stub, unlike
		/// Unity, which throws a MissingReferenceException.
		/// </summary>
		public string name
		{
			get
			{
				var component = this as Component;
				if (component != null && component.m_GameObject != null)
				{
					return component.m_GameObject.name;
				}
				return m_Name;
			}
			set
			{
				var component = this as Component;
				if (component != null && component.m_GameObject != null)
				{
					component.m_GameObject.name = value;
					return;
				}
				m_Name = value ?? "";
			}
		}

		public int GetInstanceID()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (other != null && o == null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// Instantiate: a GameObject (or a component's GameObject) is deep-copied with its tree; any other object is cloned by its serialized fields.
		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, false, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Instantiate(original, parent, false, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false, true, position, rotation);
		}

		// Destroy takes effect at the end of the current frame (or of the first frame t seconds later).
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
			{
				return;
			}
			EngineLoop.DestroyNow(obj);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var found in EngineLoop.FindObjects(typeof(T)))
			{
				list.Add((T)found);
			}
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineLoop.FindObjects(type).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			var found = EngineLoop.FindObjects(typeof(T));
			return found.Count > 0 ? (T)found[0] : null;
		}
	}
}
