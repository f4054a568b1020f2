// Stand-in for UnityEngine.SceneManagement: scenes load empty at the start of a later frame, and the host's sceneLoaded handler fills them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	// One loaded scene: its root objects in hierarchy order.
	internal sealed class SceneData
	{
		internal readonly string name;
		internal readonly List<GameObject> roots = new List<GameObject>();
		internal bool loaded = true;

		internal SceneData(string name)
		{
			this.name = name;
		}
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		readonly SceneData m_Data;

		internal Scene(SceneData data)
		{
			m_Data = data;
		}

		internal SceneData data { get { return m_Data; } }

		public string name { get { return m_Data == null ? null : m_Data.name; } }

		public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }

		public int rootCount { get { return isLoaded ? m_Data.roots.Count : 0; } }

		public bool IsValid()
		{
			return isLoaded;
		}

		public GameObject[] GetRootGameObjects()
		{
			if (!isLoaded)
			{
				throw new ArgumentException("The scene is not loaded.");
			}
			return m_Data.roots.ToArray();
		}

		public static bool operator ==(Scene a, Scene b)
		{
			return a.m_Data == b.m_Data;
		}

		public static bool operator !=(Scene a, Scene b)
		{
			return a.m_Data != b.m_Data;
		}

		public override bool Equals(object other)
		{
			return other is Scene && this == (Scene)other;
		}

		public override int GetHashCode()
		{
			return m_Data == null ? 0 : m_Data.GetHashCode();
		}
	}

	public static class SceneManager
	{
		// Loaded scenes in load order; new objects go into the active one.
		internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
		static SceneData s_Active;
		// The scene whose sceneLoaded handlers are running: the host's objects go into it.
		static SceneData s_Filling;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCount { get { return loadedScenes.Count; } }

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= loadedScenes.Count)
			{
				throw new ArgumentException("The scene index is out of range.");
			}
			return new Scene(loadedScenes[index]);
		}

		public static Scene GetActiveScene()
		{
			return new Scene(s_Active);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
			{
				Debug.LogError("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
				return false;
			}
			s_Active = scene.data;
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			foreach (var data in loadedScenes)
			{
				if (data.name == name)
				{
					return new Scene(data);
				}
			}
			return new Scene(null);
		}

		// Loads at the start of the next frame, as Unity does.
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation.Queue(() => FinishLoad(sceneName, mode), false);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		// Completes at the start of a later frame, once allowSceneActivation is true and the scene operations before it are done.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return AsyncOperation.Queue(() => FinishLoad(sceneName, mode), true);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.isLoaded)
			{
				throw new ArgumentException("Scene to unload is invalid");
			}
			if (loadedScenes.Count <= 1)
			{
				Debug.LogError("Unloading the last loaded scene " + scene.name + " is not supported. Please use SceneManager.LoadScene() to switch to another scene.");
				return null;
			}
			var data = scene.data;
			return AsyncOperation.Queue(() => Unload(data), true);
		}

		// Single drops every loaded scene (their objects get OnDisable and OnDestroy) and makes the new one active.
		static void FinishLoad(string sceneName, LoadSceneMode mode)
		{
			var data = new SceneData(sceneName);
			var old = loadedScenes.ToArray();
			loadedScenes.Add(data);
			if (mode == LoadSceneMode.Single || s_Active == null)
			{
				s_Active = data;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (var scene in old)
				{
					Unload(scene);
				}
			}
			var handlers = sceneLoaded;
			if (handlers == null)
			{
				return;
			}
			var previous = s_Filling;
			s_Filling = data;
			try
			{
				foreach (UnityAction<Scene, LoadSceneMode> handler in handlers.GetInvocationList())
				{
					try
					{
						handler(new Scene(data), mode);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
			finally
			{
				s_Filling = previous;
			}
		}

		static void Unload(SceneData data)
		{
			if (!data.loaded)
			{
				return;
			}
			data.loaded = false;
			loadedScenes.Remove(data);
			if (s_Active == data)
			{
				s_Active = loadedScenes.Count > 0 ? loadedScenes[0] : null;
			}
			foreach (var root in data.roots.ToArray())
			{
				EngineLoop.DestroyNow(root);
			}
			data.roots.Clear();
		}

		// Where a new root object goes: the scene being filled, else the active scene (an untitled one if none is loaded).
		internal static SceneData SceneForNewObject()
		{
			if (s_Filling != null && s_Filling.loaded)
			{
				return s_Filling;
			}
			if (s_Active == null || !s_Active.loaded)
			{
				s_Active = loadedScenes.Count > 0 ? loadedScenes[0] : null;
			}
			if (s_Active == null)
			{
				s_Active = new SceneData("");
				loadedScenes.Add(s_Active);
			}
			return s_Active;
		}

		// Forgets every scene and sceneLoaded handler (EngineLoop.Reset marks the objects destroyed).
		internal static void Reset()
		{
			foreach (var data in loadedScenes)
			{
				data.loaded = false;
			}
			loadedScenes.Clear();
			s_Active = null;
			s_Filling = null;
			sceneLoaded = null;
		}
	}
}
