/*
 * Runs during the battle cycle. Once the pirate unit is dying, it plays one defeat line and ends
 * the battle.
 */
using System.Collections;
using StageResultType = TORVAVIA.BattleResultType;
using TORVAVIA.Battles;

namespace TORVAVIA.SeelctStages
{
    public class Stage2_1Battle : BattleCycleScript
    {
        public override int Order
        {
            get
            {
                return 0;
            }
        }

        protected override IEnumerator ProcessCoroutine()
        {
            var pirate = Battle.Instance.FindUnit(ShellType.パイレーツ3);
            // FindUnit may find nothing, so the Unity truth test on pirate comes before Dying is
            // read.
            if (pirate && pirate.Dying)
            {
                yield return Talk(1, TalkerType.ライバル_うんざり, Localization.Get("Script.Battle.Defeat.0"));

                HideTalkSystem();
                // Finish(true) ends the battle, and the endless loop after it keeps the coroutine
                // from ever returning.
                Battle.Instance.Finish(true);
                while (true) yield return null;
            }
        }
    }
}
