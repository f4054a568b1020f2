/*
 * Computes per-turn damage for a living unit. Poison takes a third of current HP, and a curse
 * without its cancellation adds a third of max HP. The sum is applied as one damage event, and
 * nothing happens when it is 0.
 */
using System.Collections;
using UnityEngine;


namespace TORVAVIA.Battles
{
    using System;


    public static class PoisonDamage
    {
        public static IEnumerator TryExecuteCoroutine(Unit currentUnit)
        {
            if (currentUnit.Dying)
            {
                return null;
            }
            int damageValue = 0;
            if (currentUnit.stateManager.Contains(StateTypes.Poison))
            {
                // Current HP 10 gives 3, and a unit below 3 HP takes 0 from poison.
                damageValue += currentUnit.HP / 3;
            }
            var status = currentUnit.ComputeStatus();
            if ((status.SpecialPowerTypes & SpecialPowerTypes.呪い) != 0 && (status.SpecialPowerTypes & SpecialPowerTypes.呪いキャンセル) == 0)
            {
                damageValue += status.FinalStatus[StatusType.HP] / 3;
            }
            if (damageValue > 0)
            {
                return Battle.ExecuteSingleDamageCoroutine(currentUnit, damageValue, 0, 0);
            }
            return null;
        }
    }
}
