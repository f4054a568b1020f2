using UnityEngine;

namespace TORVAVIA.SpriteStudio
{
	/// <summary>
	/// Holds the SpriteStudio animations of a scene: each one is a SpriteStudio 5 root prefab
	/// instantiated as a child of this object.
	/// </summary>
	public class Manager : MonoBehaviour
	{
		/// <summary>
		/// Instantiates the root prefab under this object and gives the controller added to the
		/// instance. The instance draws through the draw manager above it unless the prefab names
		/// one.
		/// </summary>
		public Controller Create(GameObject prefab)
		{
			GameObject instance = Library_SpriteStudio.Miscellaneousness.Asset.PrefabInstantiateChild(gameObject, prefab, null, false);
			Script_SpriteStudio_Root root = instance.GetComponentInChildren<Script_SpriteStudio_Root>(true);
			if (root != null && root.InstanceManagerDraw == null)
			{
				root.InstanceManagerDraw = GetComponentInParent<Script_SpriteStudio_ManagerDraw>();
			}
			return instance.AddComponent<Controller>();
		}
	}
}
