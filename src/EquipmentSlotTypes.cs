/*
 * Slot flags with one bit for each of six slots; None is 0.
 */
using System;

namespace TORVAVIA
{
	[Flags]
	public enum EquipmentSlotTypes
	{
		None = 0,
		近接武器 = 1 << 0,
		射撃武器 = 1 << 1,
		体 = 1 << 2,
		頭 = 1 << 3,
		腕 = 1 << 4,
		足 = 1 << 5,
	}
}
