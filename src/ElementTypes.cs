/*
 * Element flags: two kinds in the low bits and four elements from bit 8.
 */
using System;

namespace TORVAVIA
{
	[Flags]
	public enum ElementTypes
	{
		None = 0,
		物理 = 1 << 0,
		魔法 = 1 << 1,
		火 = 1 << 8,
		氷 = 1 << 9,
		雷 = 1 << 10,
		聖 = 1 << 11,
	}
}
