/*
 * Family flags with one bit per family and None as 0.
 */
using System;

namespace TORVAVIA
{
	[Flags]
	public enum FamilyTypes
	{
		None = 0,
		妖怪 = 1 << 0,
		アンデッド = 1 << 1,
		ドラゴン = 1 << 2,
	}
}
