/*
 * When a living friendly unit stands on a soul crystal, removes the crystal and fully restores the
 * unit. It heals 9999 HP and 99 MP and clears all harmful states.
 */
using System.Collections;


namespace TORVAVIA.Battles
{
    using UnityEngine;


    public static class DetectSoul
    {
        public static IEnumerator TryExecuteCoroutine(Unit unit)
        {
            if (unit.Dying)
            {
                // Null means there is nothing to run, so callers treat this step as skipped.
                return null;
            }
            if (unit.Party != PartyType.Friend)
            {
                return null;
            }
            var soul = unit.Battle.SoulManager.TryDig(unit.position.x, unit.position.y);
            if (soul == null)
            {
                return null;
            }
            return ExecuteCoroutine(unit, soul);
        }

        public static IEnumerator ExecuteCoroutine(Unit unit, Soul soul)
        {
            GameObject.Destroy(soul.gameObject);
            yield return unit.Battle.ExecuteSingleHealCoroutine(unit, 9999);
            unit.TryExecuteMPHeal(99, null);
            unit.stateManager.RemoveAllHarmStates();
        }
    }
}
