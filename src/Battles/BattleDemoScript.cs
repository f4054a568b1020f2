/*
 * Start script allowed once per object; its treasure list is sealed as null, so subclasses cannot
 * supply treasures.
 */
namespace TORVAVIA.Battles {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using TORVAVIA;

	[DisallowMultipleComponent]
	public abstract class BattleDemoScript : BattleStartScript {
		public sealed override IEnumerable<KeyValuePair<int, object>> Treasures { get { return null; } }
	}
}
