// The map viewer scene TiledMapLoader, a start of its own (GAME_START_SCENE=TiledMapLoader): one map built through BattleResource.
using TORVAVIA;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildTiledMapLoader(Transform root)
		{
			Add<TiledMapLoader>(root.gameObject, "tiledMapFile", Load<TiledMapFile>("Maps/PrologueForest"));
		}
	}
}
