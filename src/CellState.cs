/*
 * Four cell states numbered 0 to 3, with Default first.
 */
using UnityEngine;

namespace TORVAVIA
{
	public enum CellState
	{
		Default,
		Fire,
		Dispel,
		Heal,
	}
}
