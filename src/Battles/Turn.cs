/*
 * Empty abstract base type with no members in this namespace.
 */
namespace TORVAVIA.Battles {
	using UnityEngine;
	using TORVAVIA;

	public abstract class Turn {
	}
}
