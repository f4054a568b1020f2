/*
 * Resolves a dying unit whose removal countdown has run out. Undead units revive with 1 LP and a
 * heal of half their max HP; other units are flagged for destruction. The bool reports whether
 * this step handled the unit, and process may be null even when it returns true.
 */
using System.Collections;
using UnityEngine;


namespace TORVAVIA.Battles
{
    public static class ProcessDyingTurn
    {
        public static bool TryExecuteCoroutine(Unit currentUnit, out IEnumerator process)
        {
            if (currentUnit.Dying)
            {
                if (currentUnit.RemainingTurnCountToRemove <= 0)
                {
                    var status = currentUnit.ComputeStatus();
                    if ((status.Families & FamilyTypes.アンデッド) != 0)
                    {
                        currentUnit.DyingTurnCount = 0;
                        currentUnit.HealLP(1);
                        // A max HP of 30 gives a heal of 15.
                        int healedHP = status.FinalStatus[StatusType.HP] / 2;
                        process = currentUnit.Battle.ExecuteSingleHealCoroutine(currentUnit, healedHP);
                        currentUnit.Battle.Log.AppendLine(Localization.Get(currentUnit.Ghost.Name) + "は立ち上がった");
                        return true;
                    }
                    else
                    {
                        currentUnit.ForceShouldDestroy();
                        process = null;
                        return true;
                    }
                }
            }
            process = null;
            return false;
        }
    }
}
