/*
 * Cell kind flags in which Water, Heal, Fire and Shrine also set Land, so a Land test matches them
 * too.
 */
using UnityEngine;

namespace TORVAVIA
{
	[System.Flags]
	public enum CellTypes
	{
		Land = 1 << 0,
		Air = 1 << 1,
		Wall = 1 << 2,
		Water = 1 << 3 | Land,
		Void = 1 << 4,
		High = 1 << 5,

		Heal = 1 << 6 | Land,
		Fire = 1 << 7 | Land,
		Shrine = 1 << 8 | Land,
		Magma = 1 << 9,

		DefaultTraversableCellTypes = Land | Air | Water | High,
	}
}
