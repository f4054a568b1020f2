/*
 * Heals a living unit that has the regeneration power by a tenth of its max HP per call, at least
 * 1. For example, max HP 8 gives 0, raised to 1, and max HP 57 gives 5.
 */
using System.Collections;


namespace TORVAVIA.Battles
{
    using UnityEngine;


    public static class Regenerate
    {
        public static IEnumerator TryExecuteCoroutine(Unit currentUnit)
        {
            if (currentUnit.Dying)
            {
                return null;
            }
            var status = currentUnit.ComputeStatus();
            if ((status.SpecialPowerTypes & SpecialPowerTypes.再生) != 0)
            {
                int healedValue = Mathf.Max(1, status.FinalStatus[StatusType.HP] / 10);
                return currentUnit.Battle.ExecuteSingleHealCoroutine(currentUnit, healedValue);
            }
            return null;
        }
    }
}
