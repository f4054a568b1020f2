/*
 * Tracks souls dropped on the battle field, keyed by their landing cell. TryAdd spawns a soul at a
 * cell and lets it fall to the nearest land cell at or below that cell. TryDig removes the soul at
 * a cell and returns it.
 */
namespace TORVAVIA.Battles {
	using System.Collections.Generic;
	using UnityEngine;
	using TORVAVIA;

	public class SoulManager {
		private readonly Battle battle;
		private Dictionary<Point2, Soul> souls = new Dictionary<Point2, Soul>();

		public SoulManager(Battle battle) {
			this.battle = battle;
		}

		public bool TryAdd(Point2 spawnPosition) {
			var begin = spawnPosition;
			// Scans down from the spawn cell for land. A spawn at (3,5) with land only at (3,2)
			// lands at (3,2).
			if (!this.battle.BattleField.Cells[begin.x, begin.y].IsLand) {
				while (true) {
					begin.y--;
					if (begin.y < 0) {
						break;
					}
					if (this.battle.BattleField.Cells[begin.x, begin.y].IsLand) {
						break;
					}
				}
				// With no land below, the soul falls off the field and is destroyed after 10
				// seconds.
				if (begin.y < 0) {
					var go = Object.Instantiate(BattleResource.Instance.SoulPrefab, StageUtil.GetUnitFootPosition(spawnPosition.x, spawnPosition.y), Quaternion.identity, this.battle.BattleField.transform);
					go.GetComponent<Soul>().TryFall(begin);
					Object.Destroy(go, 10f);
					return false;
				}
			}

			Soul soul;
			// A soul already on the landing cell is kept and no second one spawns, yet true is
			// still returned.
			if (!this.souls.TryGetValue(begin, out soul)) {
				var go = Object.Instantiate(BattleResource.Instance.SoulPrefab, StageUtil.GetUnitFootPosition(spawnPosition.x, spawnPosition.y), Quaternion.identity, this.battle.BattleField.transform);
				soul = go.GetComponent<Soul>();
				this.souls.Add(begin, soul);
				soul.TryFall(begin);
			}
			return true;
		}

		public Soul TryDig(int x, int y) {
			var key = new Point2(x, y);
			Soul soul = null;
			if (this.souls.TryGetValue(key, out soul)) {
				this.souls.Remove(key);
				return soul;
			}
			return null;
		}
	}
}
