using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Loads assets by name from the path GetPath gives. What was loaded is kept through weak
	/// references, so it is reused while something else still holds it. Yield the loader after
	/// LoadAsync to wait for the load, then read Asset.
	/// </summary>
	public abstract class WeakCachedResourceLoader<T> : CustomYieldInstruction where T : UnityEngine.Object
	{
		private static readonly Dictionary<string, WeakReference<T>> cache = new Dictionary<string, WeakReference<T>>();

		private bool loading;

		protected abstract string GetPath(string name);

		public T Asset { get; private set; }

		public override bool keepWaiting
		{
			get { return this.loading; }
		}

		public T Load(string name)
		{
			var path = this.GetPath(name);
			var asset = FindCached(path);
			if (!asset)
			{
				asset = Resources.Load<T>(path);
				Keep(path, asset);
			}
			this.Asset = asset;
			return asset;
		}

		/// <summary>
		/// A cached asset is set and called back at once; otherwise the callback runs when the
		/// load ends. The callback may be null.
		/// </summary>
		public void LoadAsync(string name, Action<T> callback)
		{
			var path = this.GetPath(name);
			var asset = FindCached(path);
			if (asset)
			{
				this.Asset = asset;
				if (callback != null) callback(asset);
				return;
			}
			this.loading = true;
			TaskManager.Instance.StartCoroutine(this.LoadCoroutine(path, callback));
		}

		private IEnumerator LoadCoroutine(string path, Action<T> callback)
		{
			var request = Resources.LoadAsync<T>(path);
			yield return request;
			var asset = request.asset as T;
			Keep(path, asset);
			this.Asset = asset;
			this.loading = false;
			if (callback != null) callback(asset);
		}

		private static T FindCached(string path)
		{
			WeakReference<T> reference;
			T asset;
			if (cache.TryGetValue(path, out reference) && reference.TryGetTarget(out asset) && asset)
			{
				return asset;
			}
			return null;
		}

		private static void Keep(string path, T asset)
		{
			if (asset)
			{
				cache[path] = new WeakReference<T>(asset);
			}
		}
	}
}
