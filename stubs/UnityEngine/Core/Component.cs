// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_GameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return m_GameObject.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return m_GameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>()
		{
			return m_GameObject.GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return m_GameObject.GetComponentsInParent<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				// Only MonoBehaviours report the change. For any other Behaviour the flag is just
				// stored, while in Unity disabling a Collider or Camera also turns off what it
				// does.
				var behaviour = this as MonoBehaviour;
				if (behaviour != null)
				{
					EngineLoop.EnabledChanged(behaviour);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Message state, kept by EngineLoop.
		internal bool awoken;
		internal bool onEnableCalled;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineNamed(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			for (var type = GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				foreach (var method in type.GetMethods(flags))
				{
					if (method.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
					{
						continue;
					}
					var parameters = method.GetParameters();
					IEnumerator routine;
					if (parameters.Length == 0 && value == null)
					{
						routine = (IEnumerator)method.Invoke(this, null);
					}
					else if (parameters.Length == 1)
					{
						routine = (IEnumerator)method.Invoke(this, new[] { value });
					}
					else
					{
						continue;
					}
					return StartCoroutineNamed(routine, methodName);
				}
			}
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			// Unity gives null for a routine that ended without waiting.
			var coroutine = Coroutine.Start(this, routine, methodName);
			return coroutine.done ? null : coroutine;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.owner == this)
			{
				routine.Stop();
			}
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var coroutine in EngineLoop.coroutines.ToArray())
			{
				if (coroutine.owner == this && coroutine.root == routine)
				{
					coroutine.Stop();
				}
			}
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var coroutine in EngineLoop.coroutines.ToArray())
			{
				if (coroutine.owner == this && coroutine.methodName == methodName)
				{
					coroutine.Stop();
				}
			}
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var created = (ScriptableObject)Serializer.CreateObject(type);
			created.name = "";
			return created;
		}
	}
}
