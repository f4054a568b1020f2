/*
 * Each frame, sets the target renderer's sprite to the one the serialized map gives for the
 * current state name. The map is turned into a dictionary once in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
	public class FrameAnimationMapping : MonoBehaviour
	{
		[System.Serializable] public class MappingPair { public string name; public Sprite sprite; }
		[SerializeField] MappingPair[] map;
		[SerializeField] string state;
		[SerializeField] SpriteRenderer targetRenderer;
		Dictionary<string, Sprite> mappingPairCache;

		void Awake()
		{
			mappingPairCache = new Dictionary<string, Sprite>(map.Length);
			foreach (var pair in map)
			{
				// Duplicate names in the map make Add throw.
				mappingPairCache.Add(pair.name, pair.sprite);
			}
		}

		void LateUpdate()
		{
			// LateUpdate runs after every Update in the frame, so this sprite wins over earlier
			// changes. A state missing from the map throws.
			targetRenderer.sprite = mappingPairCache[state];
		}
	}
}
