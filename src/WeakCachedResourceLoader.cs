using System;
using System.Collections.Generic;

namespace TORVAVIA
{
	/// <summary>
	/// Keeps what was loaded through weak references, so it is reused while something else still
	/// holds it.
	/// </summary>
	public abstract class WeakCachedResourceLoader<T> : CachingResourceLoader<T> where T : UnityEngine.Object
	{
		private static readonly Dictionary<string, WeakReference<T>> cache = new Dictionary<string, WeakReference<T>>();

		protected override T FindCached(string path)
		{
			WeakReference<T> reference;
			T asset;
			if (cache.TryGetValue(path, out reference) && reference.TryGetTarget(out asset))
			{
				return asset;
			}
			return null;
		}

		protected override void Keep(string path, T asset)
		{
			if (asset)
			{
				cache[path] = new WeakReference<T>(asset);
			}
		}
	}
}
