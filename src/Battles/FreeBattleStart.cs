/*
 * Runs the opening of a free battle. Friends are deployed, then enemies are deployed at a level
 * tied to the strongest unit on the field, the goal is shown, and the battle music starts.
 * Subclasses supply only the enemy placement.
 */
using System.Collections;
using StageResultType = TORVAVIA.BattleResultType;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;
using System.Linq;

namespace TORVAVIA.Battles
{
    public abstract class FreeBattleStart : BattleStartScript
    {
        [SerializeField]
        private Music bgm;

        [SerializeField]
        private int maxLevel;

        /// <summary>
        /// Receives the level computed in ProcessCoroutine and places the enemies before the goal
        /// is shown.
        /// </summary>
        protected abstract IEnumerator DeployEnemyCoroutine(int enemyLevel);

        protected override IEnumerator ProcessCoroutine()
        {
            Battle.Instance.BattleField.RemoveShrineEffects();
            ShowLetterBox();
            yield return DeployFriends();
            yield return new WaitForSeconds(1f);
            // The level is the highest Ghost.Level among all units on the field, which at this
            // point includes the friends just deployed, capped at maxLevel. For example, units at
            // 7 and 12 with maxLevel 10 give 10. Max throws on an empty AllUnits.
            int enemyLevel = Mathf.Min(maxLevel, Battle.Instance.AllUnits.Max(a => a.Ghost.Level));
            yield return DeployEnemyCoroutine(enemyLevel);
            yield return ShowPurpose(Localization.Get("Battle.Purpose.KillThemAll"));
            HideLetterBox();
            MusicManager.Instance.Play(bgm);
        }

        public sealed override IEnumerable<KeyValuePair<int, object>> Treasures
        {
            get
            {
                // Free battles return no treasure table, and the sealed override keeps subclasses
                // from adding one.
                return null;
            }
        }
    }
}
