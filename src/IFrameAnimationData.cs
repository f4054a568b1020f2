/*
 * Looks up a Sprite by a string key.
 */
using UnityEngine;

namespace TORVAVIA
{
	public interface IFrameAnimationData
	{
		Sprite GetSprite(string key);
	}
}
