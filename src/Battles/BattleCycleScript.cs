/*
 * Stage-bound base for battle scripts, with a finished flag that subclasses set and an abstract
 * Order.
 */
namespace TORVAVIA.Battles {
	using UnityEngine;
	using TORVAVIA;

	[RequireComponent(typeof(Stage))]
	public abstract class BattleCycleScript : BattleScript {
		public bool Finished { get; protected set; }

		public abstract int Order { get; }
	}
}
