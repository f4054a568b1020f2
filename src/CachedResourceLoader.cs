using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Loads assets by name from the path GetPath gives and keeps every loaded asset for the rest
	/// of the run. Yield the loader after LoadAsync to wait for the load, then read Asset.
	/// </summary>
	public abstract class CachedResourceLoader<T> : CustomYieldInstruction where T : UnityEngine.Object
	{
		private static readonly Dictionary<string, T> cache = new Dictionary<string, T>();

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
			T asset;
			if (!cache.TryGetValue(path, out asset) || !asset)
			{
				asset = Resources.Load<T>(path);
				Keep(path, asset);
			}
			this.Asset = asset;
			return asset;
		}

		/// <summary>
		/// A cached asset is set and called back at once; otherwise the callback runs when the
		/// load ends.
		/// </summary>
		public void LoadAsync(string name, Action<T> callback = null)
		{
			var path = this.GetPath(name);
			T asset;
			if (cache.TryGetValue(path, out asset) && asset)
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

		private static void Keep(string path, T asset)
		{
			if (asset)
			{
				cache[path] = asset;
			}
		}
	}
}
