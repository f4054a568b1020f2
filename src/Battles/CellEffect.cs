/*
 * Applies the terrain effect of the cell a living unit stands on. Fire cells deal a fifth of max
 * HP as fire terrain damage, and heal cells restore a tenth of max HP. Shrine cells restore a
 * third of max MP, with a short pause when anything was actually restored.
 */
using System.Collections;
using UnityEngine;


namespace TORVAVIA.Battles
{
    public static class CellEffect {
        public static IEnumerator TryExecuteDamageCoroutine(Unit currentUnit) {
            // Returns null rather than an empty coroutine, so callers must treat a null enumerator
            // as nothing to run.
            if (currentUnit.Dying) return null;
            var cell = currentUnit.Battle.BattleField.Cells[currentUnit.position.x, currentUnit.position.y];
            if (!(cell.IsFireArea)) return null;
            // Integer division: a max HP of 47 gives 47 / 5 = 9 damage.
            int damageValue = currentUnit.ComputeStatus().FinalStatus[StatusType.HP] / 5;
            return Battle.ExecuteSingleDamageCoroutine(currentUnit, damageValue, ElementTypes.火, FactorTypes.地形);
        }

        public static IEnumerator TryExecuteHealCoroutine(Unit currentUnit) {
            if (currentUnit.Dying) yield break;
            var cell = currentUnit.Battle.BattleField.Cells[currentUnit.position.x, currentUnit.position.y];
            if (cell.IsHealArea) {
                int healValue = currentUnit.ComputeStatus().FinalStatus[StatusType.HP] / 10;
                yield return currentUnit.Battle.ExecuteSingleHealCoroutine(currentUnit, healValue);
            }
            if (cell.IsShrineArea) {
                var status = currentUnit.ComputeStatus();
                var healedValue = currentUnit.TryExecuteMPHeal(status.FinalStatus[StatusType.MP] / 3, status);
                if (healedValue > 0) {
                    yield return new WaitForSeconds(0.75f);
                }
            }
        }
    }
}
