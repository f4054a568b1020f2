using System;
using System.Collections;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Loads assets by name from the path GetPath gives, reusing what the cache of the subclass
	/// still holds. Yield the loader after LoadAsync to wait for the load, then read Asset.
	/// </summary>
	public abstract class CachingResourceLoader<T> : CustomYieldInstruction where T : UnityEngine.Object
	{
		private bool loading;

		protected abstract string GetPath(string name);

		/// <summary>
		/// The cached asset for the path, or null.
		/// </summary>
		protected abstract T FindCached(string path);

		protected abstract void Keep(string path, T asset);

		public T Asset { get; private set; }

		public override bool keepWaiting
		{
			get { return this.loading; }
		}

		public T Load(string name)
		{
			var path = this.GetPath(name);
			var asset = this.FindCached(path);
			if (!asset)
			{
				asset = Resources.Load<T>(path);
				this.Keep(path, asset);
			}
			this.Asset = asset;
			return asset;
		}

		/// <summary>
		/// A cached asset is set and called back at once; otherwise the callback runs when the
		/// load ends. The callback may be null.
		/// </summary>
		public void LoadAsync(string name, Action<T> callback = null)
		{
			var path = this.GetPath(name);
			var asset = this.FindCached(path);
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
			this.Keep(path, asset);
			this.Asset = asset;
			this.loading = false;
			if (callback != null) callback(asset);
		}
	}
}
