/*
 * Loads abilities by name from the Generated/Ability resource folder through the cached loader.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVAVIA
{
	public class AbilityLoader : WeakCachedResourceLoader<Ability>
	{
		protected override string GetPath(string name)
		{
			return string.Format("Generated/Ability/{0}", name);
		}
	}
}
