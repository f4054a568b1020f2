/*
 * Runs a story map event. It plays the before-demos and then the stage battle. A loss sends the
 * player to the title; a win clears the chapter, plays the after-demos, and then also returns to
 * the title.
 */
using System.Collections;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class DefaultEvent : SymbolScript
    {
        [SerializeField]
        private PrefabReferer[] beforeDemoPrefabs;

        [SerializeField]
        private PrefabReferer stagePrefab;

        [SerializeField]
        private PrefabReferer[] afterDemoPrefabs;

        protected override IEnumerator ProcessCoroutine()
        {
            yield return ProcessDemos(beforeDemoPrefabs);
            // バトル
            BattleResultType result = BattleResultType.Lose;
            yield return StartBattle(stagePrefab, (resultType, context) =>
            {
                result = resultType;
            });
            if (result == BattleResultType.Lose)
            {
                // After the title load starts, the coroutine idles every frame so that nothing
                // after it runs before the scene changes.
                Title.LoadAsync();
                while (true) yield return null;
            }
            else
            {
                Clear();
            }

            yield return ProcessDemos(afterDemoPrefabs);

            Title.LoadAsync();
            while (true) yield return null;
        }
    }
}
