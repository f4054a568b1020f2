/*
 * Defines three enums: two plain choices and one [Flags] set holding a single bit.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
	public enum AIMode
	{
		Default,
		Chicken,
	}

	[Flags]
	public enum AbilityTypesForAI
	{
		熱血系 = 1 << 0,
	}

	public enum AITargetFoeType
	{
		All,
		Nearest,
	}
}
