/*
 * Subclass of ButtonColorSettingBase with no members of its own.
 */
using UnityEngine;

namespace TORVAVIA
{
	public class SpriteButtonColorSetting : ButtonColorSettingBase
	{
	}
}
