using System;
using UnityEngine;

namespace TORVAVIA
{
	/// <summary>
	/// A serialized reference to a prefab by its Resources path, loaded only when asked.
	/// </summary>
	[Serializable]
	public class PrefabReferer
	{
		[SerializeField]
		private string path;

		/// <summary>
		/// Starts loading the prefab. Yield the loader, then read its Asset.
		/// </summary>
		public ResourceLoader<GameObject> Load()
		{
			return new ResourceLoader<GameObject>(this.path);
		}
	}
}
