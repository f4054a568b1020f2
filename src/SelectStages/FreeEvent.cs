/*
 * Runs a single battle with no demos. A win clears the chapter; a loss just ends the event.
 */
using System.Collections;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class FreeEvent : SymbolScript
    {
        [SerializeField]
        private PrefabReferer stagePrefab;

        protected override IEnumerator ProcessCoroutine()
        {
            BattleResultType result = BattleResultType.Lose;
            yield return StartBattle(stagePrefab, (resultType, context) =>
            {
                result = resultType;
            });
            // A loss ends the event with no title return, and StartBattle has already added it to
            // the loss count.
            if (result == BattleResultType.Lose)
            {
                yield break;
            }
            else
            {
                Clear();
            }
        }
    }
}
