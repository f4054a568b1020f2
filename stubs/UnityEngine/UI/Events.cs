// Stand-in for UnityEngine.Events: UnityAction, and UnityEvent with persistent calls (bound by the prefab loader) invoked before the listeners code added.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	// A call saved with the event: a method of a target object, given either the event's own arguments or one fixed argument.
	[Serializable]
	class PersistentCall
	{
		[SerializeField] internal Object m_Target;
		[SerializeField] internal string m_MethodName;
		[SerializeField] internal bool m_EventDefined;
		[SerializeField] internal string m_ArgumentType;
		[SerializeField] internal Object m_ObjectArgument;
		[SerializeField] internal string m_Argument;
		[NonSerialized] internal MethodInfo method;

		/// <summary>
		/// Saved calls here carry no call state, so each one with a live target runs; Unity skips a
		/// persistent call whose state is Off, and one set to runtime only when outside play mode.
		/// </summary>
		internal void Invoke(object[] eventArgs)
		{
			if (m_Target == null)
			{
				return;
			}
			if (method == null)
			{
				method = Find();
				if (method == null)
				{
					Debug.LogError("Invalid method data for " + m_MethodName + " on " + m_Target);
					return;
				}
			}
			var parameters = method.GetParameters();
			object[] args;
			if (m_EventDefined)
			{
				args = eventArgs;
			}
			else if (parameters.Length == 0)
			{
				args = null;
			}
			else
			{
				var type = parameters[0].ParameterType;
				object value = typeof(Object).IsAssignableFrom(type) ? (Object.IsNull(m_ObjectArgument) ? null : m_ObjectArgument)
					: m_Argument == null ? (type.IsValueType ? Activator.CreateInstance(type) : null)
					: Convert.ChangeType(m_Argument, type, CultureInfo.InvariantCulture);
				args = new[] { value };
			}
			try
			{
				method.Invoke(m_Target, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
		}

		MethodInfo Find()
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (var m in m_Target.GetType().GetMethods(flags))
			{
				var parameters = m.GetParameters();
				if (m.Name != m_MethodName)
				{
					continue;
				}
				if (m_ArgumentType == null ? parameters.Length == 0 : parameters.Length >= 1 && parameters[0].ParameterType.FullName == m_ArgumentType)
				{
					return m;
				}
			}
			return null;
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls;
		List<Delegate> m_Listeners;

		List<Delegate> Listeners
		{
			get { return m_Listeners ?? (m_Listeners = new List<Delegate>()); }
		}

		internal virtual Type[] ArgumentTypes { get { return Type.EmptyTypes; } }

		public int GetPersistentEventCount()
		{
			return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count;
		}

		public string GetPersistentMethodName(int index)
		{
			return m_PersistentCalls[index].m_MethodName;
		}

		public Object GetPersistentTarget(int index)
		{
			return m_PersistentCalls[index].m_Target;
		}

		// Binds a saved call: a method without parameters; one of the event's own parameter types (arg null); or one
		// parameter (int, float, string, bool or an Object) given arg.
		internal void AddPersistentCall(Object target, MethodInfo method, object arg)
		{
			var parameters = method.GetParameters();
			var call = new PersistentCall { m_Target = target, m_MethodName = method.Name, method = method };
			if (parameters.Length > 0)
			{
				var types = ArgumentTypes;
				call.m_ArgumentType = parameters[0].ParameterType.FullName;
				call.m_EventDefined = arg == null && parameters.Length == types.Length && Array.TrueForAll(parameters, p => p.ParameterType == types[p.Position]);
				if (!call.m_EventDefined && parameters.Length > 1)
				{
					throw new ArgumentException(method.Name + " takes more than one argument, which a persistent call can't give.");
				}
				if (arg is Object)
				{
					call.m_ObjectArgument = (Object)arg;
				}
				else if (arg != null)
				{
					call.m_Argument = Convert.ToString(arg, CultureInfo.InvariantCulture);
				}
			}
			if (m_PersistentCalls == null)
			{
				m_PersistentCalls = new List<PersistentCall>();
			}
			m_PersistentCalls.Add(call);
		}

		// Only the listeners added in code go, as in Unity; persistent calls stay.
		public void RemoveAllListeners()
		{
			Listeners.Clear();
		}

		protected void AddCall(Delegate call)
		{
			if (call != null)
			{
				Listeners.Add(call);
			}
		}

		protected void RemoveCall(Delegate call)
		{
			Listeners.RemoveAll(d => d.Equals(call));
		}

		// Persistent calls first, then the listeners, from a snapshot taken before the first call.
		protected void InvokeAll(object[] args)
		{
			var calls = m_PersistentCalls == null ? new PersistentCall[0] : m_PersistentCalls.ToArray();
			var listeners = Listeners.ToArray();
			foreach (var call in calls)
			{
				call.Invoke(args);
			}
			foreach (var listener in listeners)
			{
				try
				{
					listener.DynamicInvoke(args);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException ?? e;
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			InvokeAll(new object[0]);
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		internal override Type[] ArgumentTypes { get { return new[] { typeof(T0) }; } }

		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokeAll(new object[] { arg0 });
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		internal override Type[] ArgumentTypes { get { return new[] { typeof(T0), typeof(T1) }; } }

		public void AddListener(UnityAction<T0, T1> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1)
		{
			InvokeAll(new object[] { arg0, arg1 });
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		internal override Type[] ArgumentTypes { get { return new[] { typeof(T0), typeof(T1), typeof(T2) }; } }

		public void AddListener(UnityAction<T0, T1, T2> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0, T1, T2> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			InvokeAll(new object[] { arg0, arg1, arg2 });
		}
	}
}

namespace UnityEditor.Events
{
	using UnityEngine.Events;

	// Stand-in for the editor's UnityEventTools: what a scene file holds as an event's saved call, the host's scene builders add this way.
	public static class UnityEventTools
	{
		/// <summary>
		/// A target that is not a UnityEngine.Object is stored as null here, so the call is skipped
		/// each time the event is invoked; Unity's UnityEventTools throws an ArgumentException for
		/// such a target instead.
		/// </summary>
		public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call)
		{
			unityEvent.AddPersistentCall(call.Target as UnityEngine.Object, call.Method, null);
		}
	}
}
