using System;

namespace TORVAVIA
{
	[Flags]
	public enum FamilyTypes
	{
		妖怪 = 1 << 0,
		アンデッド = 1 << 1,
		ドラゴン = 1 << 2,
	}
}
