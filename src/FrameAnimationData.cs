/*
 * Asset holding sprites for named animation states. The sprites array lines up with the fixed Keys
 * order, and optionalStates pairs with optionalSprites. GetSprite builds a name map lazily on
 * first use, and when a key has no usable sprite it retries through the SubKeys fallback table.
 */
using System.Collections.Generic;
using TORVAVIA.Animations;
using UnityEngine;

namespace TORVAVIA
{
	public class FrameAnimationData : ScriptableObject, IFrameAnimationData
	{
		/// <summary>
		/// sprites[i] is the sprite for Keys[i], so sprites needs at least KeyCount entries.
		/// </summary>
		private static readonly string[] Keys = new string[]
		{
			"idle0",
			"idle1",
			"idle2",
			"idle3",
			"pinch",
			"damage",
			"dead",
			"move",
			"attack0",
			"attack1",
			"attack2",
			"spell0",
			"spell1",
			"shoot0",
			"shoot1"
		};

		/// <summary>
		/// Fallback per key, for example idle2 to idle0 and dead to pinch. A key with no entry here
		/// ends the chain.
		/// </summary>
		private static readonly Dictionary<string, string> SubKeys = new Dictionary<string, string>
		{
			{
				"idle1",
				"idle0"
			},
			{
				"idle2",
				"idle0"
			},
			{
				"idle3",
				"idle0"
			},
			{
				"dead",
				"pinch"
			},
			{
				"attack2",
				"attack1"
			},
			{
				"spell1",
				"spell0"
			}
		};

		[SerializeField]
		private Sprite[] sprites;

		[SerializeField]
		private GameObject prefab;

		[SerializeField]
		private TORVAVIA.Animations.Motion[] optionalMotions;

		[SerializeField]
		private string[] optionalStates;

		[SerializeField]
		private Sprite[] optionalSprites;

		private Dictionary<string, Sprite> spriteNameMap;

		public GameObject Prefab
		{
			get
			{
				return this.prefab;
			}
		}

		public TORVAVIA.Animations.Motion[] OptionalMotions
		{
			get
			{
				return this.optionalMotions;
			}
		}

		private Dictionary<string, Sprite> SpriteNameMap
		{
			get
			{
				if (this.spriteNameMap == null)
				{
					this.spriteNameMap = new Dictionary<string, Sprite>();
					for (int i = 0; i < FrameAnimationData.Keys.Length; i++)
					{
						// Add throws if an optional state repeats a fixed key or another optional
						// state, and optionalStates must be at least as long as optionalSprites.
						this.SpriteNameMap.Add(FrameAnimationData.Keys[i], this.sprites[i]);
					}
					for (int j = 0; j < this.optionalSprites.Length; j++)
					{
						this.SpriteNameMap.Add(this.optionalStates[j], this.optionalSprites[j]);
					}
				}
				return this.spriteNameMap;
			}
		}

		public Sprite GetSprite(string key)
		{
			Sprite result;
			// An unassigned or destroyed sprite counts as missing here. For example, attack2 with
			// no sprite falls back to attack1, and if that is missing too the result is null
			// because attack1 has no fallback.
			if (this.SpriteNameMap.TryGetValue(key, out result) && result)
			{
				return result;
			}
			string subKey;
			if (!FrameAnimationData.SubKeys.TryGetValue(key, out subKey))
			{
				return null;
			}
			return this.GetSprite(subKey);
		}

		public static int KeyCount
		{
			get
			{
				return FrameAnimationData.Keys.Length;
			}
		}
	}
}
