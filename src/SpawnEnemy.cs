/*
 * Spawns reinforcements over battle time. When enemies are below the cap, it schedules a launch
 * interval seconds ahead. Once that time has passed, it places a randomly chosen configured shell
 * at the set level on the first free cell carrying the tag, trying cells in random order. A
 * pending schedule stays set until a spawn succeeds.
 */
using System.Linq;
using System.Collections;
using TORVAVIA.Battles;
using UnityEngine;


namespace TORVAVIA
{
    public class SpawnEnemy : BattleCycleScript
    {
        [SerializeField] string cellTag;
        [SerializeField, Range(0.01f, 99)] float interval = 4f;
        [SerializeField, Range(1, 99)] int level = 1;
        [SerializeField] ShellType[] shells;
        [SerializeField, Range(1, 99)] int maxEnemyCount = 1;

        public override int Order
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Null means no spawn is scheduled. It is set when enemies fall below the cap and cleared
        /// when a spawn happens.
        /// </summary>
        float? nextLaunchTime = null;

        protected override IEnumerator ProcessCoroutine()
        {
            if (nextLaunchTime == null)
            {
                int currentEnemyCount = Battle.Instance.AllUnits.Count(a => a.Party == PartyType.Enemy);
                if (currentEnemyCount < maxEnemyCount)
                {
                    // Example: at time 10 with interval 4, a spawn becomes possible once time
                    // passes 14.
                    nextLaunchTime = Battle.Instance.Time + interval;
                }
            }
            else if (Battle.Instance.Time > nextLaunchTime)
            {
                int currentEnemyCount = Battle.Instance.AllUnits.Count(a => a.Party == PartyType.Enemy);
                if (currentEnemyCount < maxEnemyCount)
                {
                    var cells = RandomUtil.Shuffle(Battle.Instance.BattleField.Tags[cellTag]);
                    foreach (var cell in cells)
                    {
                        var unit = Battle.Instance.FindUnit(cell.x, cell.y);
                        if (!unit)
                        {
                            // Cleared before yielding, so the next spawn starts a fresh countdown.
                            nextLaunchTime = null;
                            BattleResource.Instance.CreateAbilityCastWindow("増援が現れた！");
                            var type = shells[Random.Range(0, shells.Length)];
                            yield return CreateEnemy(cell, type.Load(), level, 0, true, 0, true);
                            yield return new WaitForSeconds(1);
                            // Only one enemy spawns per launch. If every tagged cell is occupied,
                            // nothing spawns and the launch time stays in the past, so later calls
                            // try again.
                            break;
                        }
                    }
                }
            }
        }
    }
}
