using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// Loads one asset from Resources asynchronously. Yield it from a coroutine to wait for the
	/// load, then read Asset.
	/// </summary>
	public class ResourceLoader<T> : CustomYieldInstruction where T : Object
	{
		private readonly ResourceRequest request;

		public ResourceLoader(string path)
		{
			this.request = Resources.LoadAsync<T>(path);
		}

		public override bool keepWaiting
		{
			get { return !this.request.isDone; }
		}

		/// <summary>
		/// The loaded asset, or null when nothing of type T is at the path.
		/// </summary>
		public T Asset
		{
			get { return this.request.asset as T; }
		}
	}
}
