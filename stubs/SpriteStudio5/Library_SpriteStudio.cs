// Stand-in for the SpriteStudio 5 player's Library_SpriteStudio: the prefab helper Miscellaneousness.Asset.PrefabInstantiateChild.
using UnityEngine;

namespace Library_SpriteStudio
{
	public static class Miscellaneousness
	{
		public static class Asset
		{
			/// <summary>
			/// Instantiates prefab as a child of parent (keeping the prefab's local transform) and
			/// gives the instance. An existing instanceOld is kept and given back, unless
			/// flagInstanceUnderControlRenew asks for a new one: then it is destroyed.
			/// </summary>
			public static GameObject PrefabInstantiateChild(GameObject parent, GameObject prefab, GameObject instanceOld, bool flagInstanceUnderControlRenew)
			{
				if (instanceOld != null)
				{
					if (!flagInstanceUnderControlRenew)
					{
						return instanceOld;
					}
					Object.Destroy(instanceOld);
				}
				if (prefab == null)
				{
					return null;
				}
				GameObject instance = Object.Instantiate(prefab, parent.transform, false);
				return instance;
			}
		}
	}
}
