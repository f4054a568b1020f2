/*
 * Runs a map event whose battle result does not matter. It plays the before-demos, runs the stage
 * battle, and clears this symbol's chapter whatever the outcome. It then plays the after-demos and
 * fades in.
 */
using System.Collections;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class AcceptLoseEvent : SymbolScript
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

            // No result callback is passed, so the chapter is cleared after a loss as well as
            // after a win.
            yield return StartBattle(stagePrefab, null);
            {
                Clear();
            }

            yield return ProcessDemos(afterDemoPrefabs);
            Fade.Instance.FadeIn();
        }
    }
}
