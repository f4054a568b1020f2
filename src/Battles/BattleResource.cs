/*
 * A singleton asset, loaded lazily from Resources under the name BattleResource, that holds battle
 * prefabs and spawns them. Tile creation picks the gradation or the plain prefab from the tile's
 * properties and applies shader values per renderer. The effect helpers spawn at world positions
 * while keeping the prefab's authored rotation or scale. The cast window is parented under the
 * battle's window root.
 */
using UnityEngine;

namespace TORVAVIA.Battles
{
	public class BattleResource : ScriptableObject
	{
		public static BattleResource Instance => instance ?? (instance = Resources.Load<BattleResource>("BattleResource"));
		static BattleResource instance;

		[SerializeField] GameObject activeCellsPrefab;
		[SerializeField] GameObject tilePrefab;
		[SerializeField] GameObject gradationTilePrefab;
		[SerializeField] GameObject destroyEffectPrefab;
		[SerializeField] GameObject magicCastEffectPrefab;
		[SerializeField] GameObject abilityCastWindowPrefab;
		[SerializeField] GameObject summonEffectPrefab;
		[SerializeField] GameObject tileColliderPrefab;
		[SerializeField] GameObject fireCellEffectPrefab;
		[SerializeField] GameObject healCellEffectPrefab;
		[SerializeField] GameObject shrineCellEffectPrefab;
		[SerializeField] GameObject treasurePrefab;
		[SerializeField] GameObject soulPrefab;

		public GameObject FireCellEffectPrefab => fireCellEffectPrefab;
		public GameObject HealCellEffectPrefab => healCellEffectPrefab;
		public GameObject ShrineCellEffectPrefab => shrineCellEffectPrefab;
		public GameObject TreasurePrefab => treasurePrefab;
		public GameObject SoulPrefab => soulPrefab;

		public ActiveCells CreateActiveCells()
		{
			var obj = Instantiate(activeCellsPrefab);
			return obj.GetComponent<ActiveCells>();
		}

		public GameObject CreateTile(TiledMap.Tile tile, Transform parent)
		{
			GameObject obj;
			// A gradationColor property selects the gradation prefab; gradationBegin and
			// gradationEnd are then read into the x and y of the range vector.
			if(tile.Properties != null && tile.Properties.ContainsKey("gradationColor"))
			{
				obj = Instantiate(gradationTilePrefab, parent, worldPositionStays:false);
				var spriteRenderer = obj.GetComponent<SpriteRenderer>();
				// A property block sets the colour and range on this renderer alone, leaving the
				// shared material untouched.
				var block = new MaterialPropertyBlock();
				block.SetColor(Uniform.gradationColorPropertyId, tile.Properties.GetValue<Color32>("gradationColor"));
				block.SetVector(Uniform.gradationRangePropertyId, new Vector4(tile.Properties.GetValue<float>("gradationBegin"), tile.Properties.GetValue<float>("gradationEnd")));
				spriteRenderer.SetPropertyBlock(block);
			}
			else
			{
				obj = Instantiate(tilePrefab, parent, worldPositionStays:false);
			}

			obj.transform.localScale = Constants.TileScale;
			// Tiles under a parent placed in front, at negative local z, are moved to the default
			// layer.
			if(parent.localPosition.z < 0f)
			{
				obj.layer = Constants.DefaultLayer;
			}
			return obj;
		}

		public GameObject CreateTileCollider(Rect rect, Transform parent)
		{
			var obj = Instantiate(tileColliderPrefab, parent, worldPositionStays:false);
			// The position is set after parenting and in world space, so the rect is read as world
			// coordinates whatever the parent's transform is.
			obj.transform.position = rect.center;
			var collider = obj.GetComponent<BoxCollider2D>();
			collider.size = rect.size;
			return obj;
		}

		public void CreateDestroyEffect(Vector3 pos)
		{
			Instantiate(destroyEffectPrefab, pos, Quaternion.identity);
		}

		public void CreateMagicCastEffect(Vector3 pos)
		{
			var obj = Instantiate(magicCastEffectPrefab, pos, Quaternion.identity);
			// Instantiating with Quaternion.identity drops the prefab's rotation; copying it back
			// keeps the authored orientation.
			obj.transform.localRotation = magicCastEffectPrefab.transform.localRotation;
		}

		public void CreateSummonEffect(Vector3 pos)
		{
			// The effect is spawned without a parent, and its rotation and scale are copied from
			// the prefab before it is moved to pos.
			var obj = Instantiate(summonEffectPrefab);
			obj.transform.localRotation = summonEffectPrefab.transform.localRotation;
			obj.transform.localScale = summonEffectPrefab.transform.localScale;
			obj.transform.position = pos;
		}

		public void CreateAbilityCastWindow(string castName)
		{
			var parent = Battle.Instance.AbilityCastWindowRoot;
			var windowObj = Instantiate(abilityCastWindowPrefab, parent, false);
			var window = windowObj.GetComponent<AbilityCastWindow>();
			// Scale and rotation are reset after parenting so the window follows the root's
			// orientation and scale.
			window.transform.localScale = Vector3.one;
			window.transform.localRotation = Quaternion.identity;
			window.Set(castName);
		}

		static class Uniform
		{
			/// <summary>
			/// Shader property IDs are looked up once and reused for every gradation tile.
			/// </summary>
			public static readonly int gradationColorPropertyId = Shader.PropertyToID("_GradationColor");
			public static readonly int gradationRangePropertyId = Shader.PropertyToID("_GradationRange");
		}
	}
}
