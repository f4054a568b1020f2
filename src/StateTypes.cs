/*
 * State flags, one bit each, from Buff at 1 to Death at 64.
 */
using System;

namespace TORVAVIA
{
	[Flags]
	public enum StateTypes
	{
		Buff = 1 << 0,
		Debuff = 1 << 1,
		Poison = 1 << 2,
		Chicken = 1 << 3,
		Dumb = 1 << 4,
		Paralyze = 1 << 5,
		Death = 1 << 6,
	}
}
