/*
 * A one-shot state that removes one configured DurableState from the target unless its status is
 * Immortal. It has no name or label, and its harm score is the removed state's harm negated.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA
{
    public class Erase : State
    {
        /// <summary>
        /// The parameters are also named target, so the methods reach this field through
        /// this.target.
        /// </summary>
        [SerializeField] private DurableState target;

        public override string DisplayName => null;
        public override StateTypes Type => default;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
            if (!target.stateManager.states.TryGetValue(this.target, out var status)) return;
            if (status.Immortal) return;
            target.stateManager.states.Remove(this.target);
        }

        public override float GetHarmScore(Unit target, Dictionary<string, object> args)
        {
            if (!target.stateManager.states.TryGetValue(this.target, out var status)) return 0;
            if (status.Immortal) return 0;
            // Example: erasing a state with HarmScore 0.4 scores -0.4. Absent or immortal states
            // score 0.
            return -this.target.HarmScore;
        }

        public override string BuildLabel(Dictionary<string, object> args)
        {
            return null;
        }
    }
}
