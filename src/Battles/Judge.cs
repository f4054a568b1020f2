/*
 * A battle-cycle check at order 0 that declares a loss when no friendly unit is still alive. On
 * stages that clear by killing all enemies, it also checks the enemies for a win. After finishing
 * it yields forever, so the coroutine never completes.
 */
using System.Linq;
using System.Collections;


namespace TORVAVIA.Battles
{
    public class Judge : BattleCycleScript {
        protected override IEnumerator ProcessCoroutine() {
            bool shouldContinueByFriends =
                Battle.Instance.AllUnits.Where(a => a.Party == PartyType.Friend).Any(a => !a.Dying);
            if (!shouldContinueByFriends) {
                Battle.Instance.Finish(false);
                while (true) {
                    yield return null;
                }
            }
            if (Battle.Instance.Stage.ClearWhenKillAllEnemies) {
                bool shouldContinueByEnemy =
                    Battle.Instance.AllUnits.Where(a => a.Party == PartyType.Enemy)
                    .Any(a => !a.Dying || (a.ComputeStatus().Families & FamilyTypes.アンデッド) == 0);
                if (!shouldContinueByEnemy) {
                    Battle.Instance.Finish(true);
                    while (true) {
                        yield return null;
                    }
                }
            }
        }

        public override int Order {
            get {
                return 0;
            }
        }
    }
}
