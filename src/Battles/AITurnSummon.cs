using System.Collections.Generic;
using System.Linq;

namespace TORVAVIA.Battles {
	public partial class AITurn {
		/// <summary>
		/// Every summon is tried on every cell of its range, as the player picks a cell in
		/// SelectSummonPosition. A cell scores the summon's Score once for each cell of its area
		/// that can take a unit, since SummonAction summons one unit into each. The best cell of all
		/// summons wins, the first one on a tie; a summon with no launchable cell is never chosen.
		/// The scheme targets no foe, so its foe priority stays null.
		/// </summary>
		private static bool SelectSummonAbility(out Scheme scheme, Unit unit, List<SummonAbility> abilities) {
			scheme = default(Scheme);
			bool found = false;
			int rangeStatus = unit.ComputeStatus().FinalStatus[StatusType.射程];
			foreach (SummonAbility ability in abilities) {
				foreach (Point2 point in unit.Battle.BattleField.ComputeAbilityRange(unit, ability)) {
					HashSet<Point2> area = unit.Battle.BattleField.ComputeRange(point.x, point.y, ability.area.Min, ability.area.GetMax(rangeStatus), ability.area.Type, unit);
					float score = ability.Score * area.Count(a => unit.Battle.IsUnitLaunchableCell(a.x, a.y));
					if (score > 0f && (!found || score > scheme.score)) {
						scheme = new Scheme(score, unit.position, point, ability, area, null);
						found = true;
					}
				}
			}
			return found;
		}
	}
}
