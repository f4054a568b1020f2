/*
 * A turn-limited state whose settings come from the inspector. On creation it strips listed states
 * from the target, skipping any whose status is Immortal. GetHarmScore predicts the effect of
 * applying it: the negated harm of each state it would erase, plus its own harm if the target
 * lacks it. BuildNameLabel shows the name, with a remaining-turn counter only for states that
 * actually expire.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA
{
    public class DurableState : State
    {
        [SerializeField] private string displayName;
        [SerializeField] private StateTypes type;

        [Header("Durability Parameter")] [SerializeField]
        private int durationTurnCount;

        [SerializeField] private bool permanent;
        [SerializeField] private bool shouldRemoveOnFinishTurn;
        [SerializeField] private bool resetTurnCountWhenOverwrite;
        /// <summary>
        /// Limited to -1..1 in the inspector. GetHarmScore adds it only when this state is new on
        /// the target, and erasing this state counts it negated.
        /// </summary>
        [SerializeField, Range(-1, 1)] private float harmScore;
        /// <summary>
        /// May be null, for example when left unset on the asset, so both loops check it first.
        /// </summary>
        [SerializeField] private DurableState[] eraseStates;

        public override string DisplayName => displayName;
        public override StateTypes Type => type;
        public int DurationTurnCount => durationTurnCount;
        public bool Permanent => permanent;
        public bool ShouldRemoveOnFinishTurn => shouldRemoveOnFinishTurn;
        public bool ResetTurnCountWhenOverwrite => resetTurnCountWhenOverwrite;
        public float HarmScore => harmScore;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
            if (eraseStates != null)
            {
                foreach (var eraseState in eraseStates)
                {
                    // States absent from the target are skipped, and Immortal statuses survive
                    // erasure.
                    if (!target.stateManager.states.TryGetValue(eraseState, out var eraseStatus)) continue;
                    if (eraseStatus.Immortal) continue;
                    // Only the states dictionary is changed while the eraseStates array is
                    // iterated, so the loop stays valid.
                    target.stateManager.states.Remove(eraseState);
                }
            }
        }

        public override float GetHarmScore(Unit target, Dictionary<string, object> args)
        {
            var score = 0f;

            if (eraseStates != null)
            {
                foreach (var eraseState in eraseStates)
                {
                    if (!target.stateManager.states.TryGetValue(eraseState, out var eraseStatus)) continue;
                    if (eraseStatus.Immortal) continue;
                    // Erasing a state whose HarmScore is 0.5 adds -0.5.
                    score += -eraseState.HarmScore;
                }
            }

            // Reapplying a state already present adds nothing of its own. Example: harmScore 0.3
            // plus one erasable state at 0.5 gives -0.2.
            if (!target.stateManager.states.ContainsKey(this)) score += harmScore;
            return score;
        }

        public override string BuildLabel(Dictionary<string, object> args)
        {
            return DisplayName;
        }

        public string BuildNameLabel(StateStatus status)
        {
            // A null label lets callers show nothing for a nameless state.
            if (string.IsNullOrEmpty(displayName)) return null;
            if (Permanent || status.Permanent) return displayName;
            if (status.Immortal) return displayName;
            if (ShouldRemoveOnFinishTurn) return displayName;

            // Example: DurationTurnCount 3 and TurnCount 1 produce "name[2]".
            var leftTurnCount = DurationTurnCount - status.TurnCount;
            return displayName + "[" + leftTurnCount + "]";
        }
    }
}
