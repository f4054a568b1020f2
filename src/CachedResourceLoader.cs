using System.Collections.Generic;

namespace TORVAVIA
{
	/// <summary>
	/// Keeps every loaded asset for the rest of the run.
	/// </summary>
	public abstract class CachedResourceLoader<T> : CachingResourceLoader<T> where T : UnityEngine.Object
	{
		private static readonly Dictionary<string, T> cache = new Dictionary<string, T>();

		protected override T FindCached(string path)
		{
			T asset;
			cache.TryGetValue(path, out asset);
			return asset;
		}

		protected override void Keep(string path, T asset)
		{
			if (asset)
			{
				cache[path] = asset;
			}
		}
	}
}
