// Stand-in for UnityEngine.Resources and ResourceRequest: the files under EngineLoop.ResourcesPath (JSON assets and prefabs, blank art, text), cached by file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> art = new Dictionary<string, Type>
		{
			{ ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) }, { ".jpeg", typeof(Texture2D) }, { ".psd", typeof(Texture2D) },
			{ ".tga", typeof(Texture2D) }, { ".wav", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
			{ ".mat", typeof(Material) }, { ".ttf", typeof(Font) }, { ".otf", typeof(Font) }, { ".anim", typeof(AnimationClip) },
			{ ".shader", typeof(Shader) },
		};

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// The first file at that path (any ending) that gives an object of the type; a prefab gives its root's component of a component type.
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (var file in FindFiles(path))
			{
				var loaded = LoadFile(file, systemTypeInstance);
				if (Object.IsNull(loaded))
				{
					continue;
				}
				if (systemTypeInstance.IsInstanceOfType(loaded))
				{
					return loaded;
				}
				var go = loaded as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					var component = go.GetComponent(systemTypeInstance);
					if (component != null)
					{
						return component;
					}
				}
			}
			return null;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		// Done at the start of the next frame.
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest();
			request.Enqueue(() => request.m_Asset = Load(path, type), false);
			return request;
		}

		// Assets stay loaded (the cache keeps them); the operation is done at once.
		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}

		internal static void ClearCache()
		{
			cache.Clear();
		}

		// Matches each part of the path without regard to case, as Unity's asset database does.
		static List<string> FindFiles(string path)
		{
			var found = new List<string>();
			var parts = (path ?? "").Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			string dir = EngineLoop.ResourcesPath;
			if (parts.Length == 0 || !Directory.Exists(dir))
			{
				return found;
			}
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
			{
				dir = Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
			}
			if (dir == null)
			{
				return found;
			}
			foreach (var file in Directory.GetFiles(dir))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(file), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
				{
					found.Add(file);
				}
			}
			found.Sort(StringComparer.Ordinal);
			return found;
		}

		static Object LoadFile(string file, Type type)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			var artType = ArtType(extension, type);
			string key = artType == null ? file : file + "|" + artType.FullName;
			Object loaded;
			if (cache.TryGetValue(key, out loaded))
			{
				return loaded;
			}
			string name = Path.GetFileNameWithoutExtension(file);
			try
			{
				if (extension == ".asset")
				{
					loaded = Serializer.ReadAsset(File.ReadAllText(file), name, file, o => cache[key] = o);
				}
				else if (extension == ".prefab")
				{
					loaded = Serializer.ReadPrefab(File.ReadAllText(file), name, file, o => cache[key] = o);
				}
				else if (art.ContainsKey(extension))
				{
					loaded = artType == null ? null : (Object)Serializer.CreateObject(artType);
				}
				else
				{
					loaded = new TextAsset(File.ReadAllBytes(file));
				}
			}
			catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException)
			{
				Debug.LogError(file + ": " + e.Message);
				cache.Remove(key);
				return null;
			}
			if (loaded != null)
			{
				loaded.name = name;
				cache[key] = loaded;
			}
			return loaded;
		}

		// A blank placeholder is of the asked type, or of the type that its ending says when the asked one is general.
		static Type ArtType(string extension, Type asked)
		{
			Type byExtension;
			if (!art.TryGetValue(extension, out byExtension) || typeof(GameObject).IsAssignableFrom(asked) || typeof(Component).IsAssignableFrom(asked)
				|| typeof(ScriptableObject).IsAssignableFrom(asked) || typeof(TextAsset).IsAssignableFrom(asked))
			{
				return null;
			}
			return asked.IsAbstract || asked == typeof(Object) ? byExtension : asked;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;

		internal ResourceRequest()
		{
		}

		// Reading the asset before the request is done finishes it at once, as Unity does.
		public Object asset
		{
			get
			{
				if (!isDone)
				{
					Complete();
				}
				return m_Asset;
			}
		}
	}
}
