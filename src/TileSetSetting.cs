/*
 * Stores a tile set's data as parallel serialized key and value arrays, because Unity serializes
 * arrays but not dictionaries. Each public map is rebuilt from its arrays on first access and
 * cached, so later changes to the arrays on the same instance are not seen. Keys and values pair
 * by index, and a value array shorter than its key array throws an index error while building.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace TORVAVIA
{
	public class TileSetSetting : ScriptableObject
	{
		[SerializeField]
		private int[] tileAssetsKeys;
		[SerializeField]
		private UnityEngine.Object[] tileAssetValues;

		private Dictionary<int, List<UnityEngine.Object>> assets;

		public Dictionary<int, List<UnityEngine.Object>> Assets
		{
			get
			{
				if (assets == null)
				{
					assets = new Dictionary<int, List<UnityEngine.Object>>();
					// Repeated keys collect their assets in array order. For example, keys {5, 5,
					// 7} give 5 → [a, b] and 7 → [c].
					for (int i = 0; i < tileAssetsKeys.Length; i++)
					{
						int key = tileAssetsKeys[i];
						UnityEngine.Object value = tileAssetValues[i];
						List<UnityEngine.Object> list;
						if (!assets.TryGetValue(key, out list))
						{
							list = new List<UnityEngine.Object>();
							assets.Add(key, list);
						}
						list.Add(value);
					}
				}
				return assets;
			}
		}

		[SerializeField]
		private TiledMap.Property property;
		public Dictionary<string, object> Property
		{
			get
			{
				return property.Dictionary;
			}
		}

		[SerializeField]
		private int[] tilePropertyKeys;
		[SerializeField]
		private TiledMap.Property[] tilePropertyValues;

		private Dictionary<int, Dictionary<string, object>> tilePropertyMap;
		public Dictionary<int, Dictionary<string, object>> TilePropertyMap
		{
			get
			{
				if (tilePropertyMap == null)
				{
					tilePropertyMap = new Dictionary<int, Dictionary<string, object>>();
					for (int i = 0; i < tilePropertyKeys.Length; i++)
					{
						// Unlike Assets, a repeated key here makes Dictionary.Add throw, so each
						// tile id may appear only once.
						tilePropertyMap.Add(tilePropertyKeys[i], tilePropertyValues[i].Dictionary);
					}
				}
				return tilePropertyMap;
			}
		}

		[Serializable]
		public class Animation
		{
			[SerializeField]
			private Sprite[] sprites;
			public Sprite[] Sprites { get { return sprites; } }
			[SerializeField]
			private float[] times;
			public float[] Times { get { return times; } }

			public Animation(Sprite[] sprites, float[] times)
			{
				this.sprites = sprites;
				this.times = times;
			}
		}

		[SerializeField]
		private int[] tileAnimationKeys;
		[SerializeField]
		private Animation[] tileAnimationValues;

		private Dictionary<int, Animation> tileAnimationMap;
		public Dictionary<int, Animation> TileAnimationMap
		{
			get
			{
				if (tileAnimationMap == null)
				{
					// The capacity is presized to the key count, and a repeated key throws as in
					// TilePropertyMap.
					tileAnimationMap = new Dictionary<int, Animation>(tileAnimationKeys.Length);
					for (int i = 0; i < tileAnimationKeys.Length; i++)
					{
						tileAnimationMap.Add(tileAnimationKeys[i], tileAnimationValues[i]);
					}
				}
				return tileAnimationMap;
			}
		}
	}
}
