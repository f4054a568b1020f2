// Stand-in for Unity's player loop and Time: one fixed 1/60 s step a frame, messages found by name in Unity's order, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		internal const double Step = 1.0 / 60.0;
		internal static double timeD;
		internal static double unscaledTimeD;
		internal static double fixedTimeD;
		internal static bool inFixedUpdate;
		static float m_TimeScale = 1f;
		static float m_FixedDeltaTime = (float)Step;

		public static float time { get { return inFixedUpdate ? (float)fixedTimeD : (float)timeD; } }
		public static float unscaledTime { get { return (float)unscaledTimeD; } }
		/// <summary>
		/// This stub gives the same value as unscaledTime, advancing only per frame, whereas Unity
		/// reads a real clock that also moves within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledTimeD; } }
		/// <summary>
		/// This stub's deltaTime is always the fixed 1/60 s step times timeScale, and
		/// unscaledDeltaTime is the bare step, whereas Unity measures each frame's real duration.
		/// </summary>
		public static float deltaTime { get { return inFixedUpdate ? m_FixedDeltaTime : (float)(Step * m_TimeScale); } }
		public static float unscaledDeltaTime { get { return (float)Step; } }
		public static float fixedTime { get { return (float)fixedTimeD; } }
		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return m_TimeScale; }
			set { m_TimeScale = Math.Max(0f, value); }
		}

		public static float fixedDeltaTime
		{
			get { return m_FixedDeltaTime; }
			set { m_FixedDeltaTime = value; }
		}

		internal static void Reset()
		{
			timeD = 0;
			unscaledTimeD = 0;
			fixedTimeD = 0;
			inFixedUpdate = false;
			m_TimeScale = 1f;
			m_FixedDeltaTime = (float)Step;
			frameCount = 0;
		}
	}

	// The host's handle on the frame loop.
	public static class EngineLoop
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

		// Set by Application.Quit; the host ends its loop when it sees it.
		public static bool QuitRequested { get; set; }

		// Where Resources.Load reads from; defaults to "Resources" beside the game assembly.
		public static string ResourcesPath { get; set; } = DefaultResourcesPath();

		static string DefaultResourcesPath()
		{
			return System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		}

		// Runs one frame: Time advances; pending scene and resource operations finish; Start of new
		// components; FixedUpdate; Update; coroutines; LateUpdate; then the Destroys that are due.
		public static void Step()
		{
			Time.frameCount++;
			Time.unscaledTimeD += Time.Step;
			Time.timeD += Time.Step * Time.timeScale;

			AsyncOperation.ProcessPending();
			RunStarts();

			// This phase only sends FixedUpdate messages in this stub, whereas Unity also steps
			// its physics simulation here.
			Time.inFixedUpdate = true;
			try
			{
				while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-9)
				{
					Time.fixedTimeD += Time.fixedDeltaTime;
					Broadcast(m => m.fixedUpdate);
				}
			}
			finally
			{
				Time.inFixedUpdate = false;
			}

			Broadcast(m => m.update);
			Coroutine.RunFrame();
			Broadcast(m => m.lateUpdate);
			ProcessDestroys();
			Input.EndFrame();
		}

		// Runs frames for that much time (at 60 frames a second, whatever the timeScale).
		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-6);
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				Step();
			}
		}

		// Sends OnApplicationQuit to every live behaviour and writes the PlayerPrefs, as the player does when it ends.
		public static void ApplicationQuit()
		{
			// This stub sends only OnApplicationQuit and leaves objects alive, whereas Unity then
			// also unloads the scenes, calling OnDisable and OnDestroy.
			foreach (var behaviour in behaviours.ToArray())
			{
				if (!behaviour.destroyed && behaviour.m_GameObject.activeInHierarchy)
				{
					Send(behaviour, GetMessages(behaviour.GetType()).onApplicationQuit);
				}
			}
			PlayerPrefs.Save();
		}

		// Drops every scene, object, coroutine, Time, Input and cached resource, so a test can start clean.
		public static void Reset()
		{
			foreach (var scene in SceneManager.loadedScenes)
			{
				foreach (var root in scene.roots)
				{
					MarkDestroyed(root);
				}
			}
			foreach (var behaviour in behaviours)
			{
				// A prefab template (no scene) is an asset: one that a static still holds stays usable, as assets do.
				if (behaviour.m_GameObject.sceneData != null) behaviour.destroyed = true;
			}
			Resources.ClearCache();
			SceneManager.Reset();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			AsyncOperation.pending.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Debug.Reset();
			QuitRequested = false;
		}

		// Messages

		internal class Messages
		{
			public MethodInfo awake, onEnable, start, fixedUpdate, update, lateUpdate, onDisable, onDestroy, onApplicationQuit;
		}

		internal static Messages GetMessages(Type type)
		{
			Messages messages;
			if (!messageCache.TryGetValue(type, out messages))
			{
				messages = new Messages
				{
					awake = Find(type, "Awake"),
					onEnable = Find(type, "OnEnable"),
					start = Find(type, "Start"),
					fixedUpdate = Find(type, "FixedUpdate"),
					update = Find(type, "Update"),
					lateUpdate = Find(type, "LateUpdate"),
					onDisable = Find(type, "OnDisable"),
					onDestroy = Find(type, "OnDestroy"),
					onApplicationQuit = Find(type, "OnApplicationQuit"),
				};
				messageCache[type] = messages;
			}
			return messages;
		}

		// A message is a parameterless instance method of that name, at any access level, declared here or inherited.
		static MethodInfo Find(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var method in t.GetMethods(flags))
				{
					if (method.Name == name && method.GetParameters().Length == 0 && !method.IsGenericMethodDefinition)
					{
						return method;
					}
				}
			}
			return null;
		}

		// Calls a message; an exception is logged, as Unity does, and the loop goes on.
		static object Send(MonoBehaviour target, MethodInfo method)
		{
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			return null;
		}

		internal static void Register(MonoBehaviour behaviour)
		{
			behaviours.Add(behaviour);
		}

		static void Broadcast(Func<Messages, MethodInfo> select)
		{
			// Behaviours here are called in the order they were registered, whereas Unity orders
			// scripts by its script execution order settings.
			foreach (var behaviour in behaviours.ToArray())
			{
				var method = select(GetMessages(behaviour.GetType()));
				if (method == null || behaviour.destroyed || !behaviour.started || !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				Send(behaviour, method);
			}
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (var behaviour in behaviours.ToArray())
				{
					if (behaviour.started || behaviour.destroyed || !behaviour.awoken || !behaviour.isActiveAndEnabled)
					{
						continue;
					}
					behaviour.started = true;
					any = true;
					var result = Send(behaviour, GetMessages(behaviour.GetType()).start) as IEnumerator;
					if (result != null && !behaviour.destroyed && behaviour.m_GameObject.activeInHierarchy)
					{
						behaviour.StartCoroutine(result);
					}
				}
			}
		}

		// Awake (once) and OnEnable (if enabled) of one behaviour on an active object.
		internal static void ActivateBehaviour(MonoBehaviour behaviour)
		{
			var messages = GetMessages(behaviour.GetType());
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				Send(behaviour, messages.awake);
			}
			if (!behaviour.destroyed && behaviour.enabled && !behaviour.onEnableCalled && behaviour.m_GameObject.activeInHierarchy)
			{
				behaviour.onEnableCalled = true;
				Send(behaviour, messages.onEnable);
			}
		}

		// An object became active in the hierarchy: its behaviours and those of its active children wake.
		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (var component in go.components.ToArray())
			{
				var behaviour = component as MonoBehaviour;
				if (behaviour != null && !behaviour.destroyed)
				{
					ActivateBehaviour(behaviour);
				}
				if (!go.activeInHierarchy)
				{
					return;
				}
			}
			foreach (var child in go.m_Transform.children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
				{
					Activate(child.m_GameObject);
				}
			}
		}

		// An object stopped being active in the hierarchy: OnDisable, and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (var component in go.components.ToArray())
			{
				var behaviour = component as MonoBehaviour;
				if (behaviour == null)
				{
					continue;
				}
				StopCoroutines(behaviour);
				if (behaviour.onEnableCalled)
				{
					behaviour.onEnableCalled = false;
					Send(behaviour, GetMessages(behaviour.GetType()).onDisable);
				}
			}
			foreach (var child in go.m_Transform.children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf)
				{
					Deactivate(child.m_GameObject);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour behaviour)
		{
			if (behaviour.destroyed || !behaviour.awoken || !behaviour.m_GameObject.activeInHierarchy)
			{
				return;
			}
			if (behaviour.enabled && !behaviour.onEnableCalled)
			{
				behaviour.onEnableCalled = true;
				Send(behaviour, GetMessages(behaviour.GetType()).onEnable);
			}
			else if (!behaviour.enabled && behaviour.onEnableCalled)
			{
				behaviour.onEnableCalled = false;
				Send(behaviour, GetMessages(behaviour.GetType()).onDisable);
			}
		}

		internal static void StopCoroutines(MonoBehaviour behaviour)
		{
			foreach (var coroutine in coroutines.ToArray())
			{
				if (coroutine.owner == (object)behaviour)
				{
					coroutine.Stop();
				}
			}
		}

		// Destroy

		internal static void QueueDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, t > 0f ? Time.timeD + t : double.MinValue));
		}

		static void ProcessDestroys()
		{
			var due = new List<Object>();
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				if (destroyQueue[i].Value <= Time.timeD + 1e-9)
				{
					due.Add(destroyQueue[i].Key);
					destroyQueue.RemoveAt(i);
					i--;
				}
			}
			foreach (var obj in due)
			{
				DestroyNow(obj);
			}
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
			{
				return;
			}
			var go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			var component = obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				DestroyComponent(component);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component component)
		{
			var behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				StopCoroutines(behaviour);
				var messages = GetMessages(behaviour.GetType());
				if (behaviour.onEnableCalled)
				{
					behaviour.onEnableCalled = false;
					Send(behaviour, messages.onDisable);
				}
				if (behaviour.awoken)
				{
					Send(behaviour, messages.onDestroy);
				}
			}
			if (component.m_GameObject != null)
			{
				component.m_GameObject.components.Remove(component);
			}
			component.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.destroyed)
			{
				return;
			}
			if (go.activeInHierarchy)
			{
				Deactivate(go);
			}
			SendDestroy(go);
			var t = go.m_Transform;
			if (t.m_Parent != null)
			{
				t.m_Parent.children.Remove(t);
			}
			else if (go.sceneData != null)
			{
				go.sceneData.roots.Remove(go);
			}
			MarkDestroyed(go);
		}

		static void SendDestroy(GameObject go)
		{
			foreach (var component in go.components.ToArray())
			{
				var behaviour = component as MonoBehaviour;
				if (behaviour != null)
				{
					StopCoroutines(behaviour);
					if (behaviour.awoken && !behaviour.destroyed)
					{
						Send(behaviour, GetMessages(behaviour.GetType()).onDestroy);
					}
				}
			}
			foreach (var child in go.m_Transform.children.ToArray())
			{
				SendDestroy(child.m_GameObject);
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (var component in go.components)
			{
				component.destroyed = true;
			}
			foreach (var child in go.m_Transform.children)
			{
				MarkDestroyed(child.m_GameObject);
			}
		}

		// Objects of a type on active objects of the loaded scenes, in hierarchy order.
		internal static List<Object> FindObjects(Type type)
		{
			var list = new List<Object>();
			foreach (var scene in SceneManager.loadedScenes)
			{
				foreach (var root in scene.roots.ToArray())
				{
					Collect(root, type, list);
				}
			}
			return list;
		}

		static void Collect(GameObject go, Type type, List<Object> list)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			if (type.IsInstanceOfType(go))
			{
				list.Add(go);
			}
			foreach (var component in go.components)
			{
				if (type.IsInstanceOfType(component) && !component.destroyed)
				{
					list.Add(component);
				}
			}
			foreach (var child in go.m_Transform.children)
			{
				Collect(child.m_GameObject, type, list);
			}
		}
	}
}
