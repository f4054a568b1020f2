/*
 * Holds a pending reaction: the responding unit, its engage ability and the target unit.
 * GenerateReactions gathers the subject's own reaction abilities that trigger on an attack result.
 * GenerateCoveringFires gathers other units' covering abilities that can reach the attack's
 * targets. TryGenerateAction re-checks the reaction when it runs and returns an EngageAction aimed
 * at the target's current position, or null.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


namespace TORVAVIA.Battles
{
    using System;


    public class ReactionParameter
    {
        readonly Unit subject;
        readonly EngageAbility ability;
        readonly Unit actionTarget;

        /// <summary>
        /// Private, so instances come only from the two generator methods.
        /// </summary>
        ReactionParameter(Unit subject, EngageAbility ability, Unit actionTarget)
        {
            this.subject = subject;
            this.ability = ability;
            this.actionTarget = actionTarget;
        }

        public static List<ReactionParameter> GenerateReactions(
            Unit subject,
            UnitAttackStatus targetAttackStatus,
            DamageResultType resultType
        )
        {
            var reactions = new List<ReactionParameter>();
            // A destroyed or missing subject yields an empty list, not null.
            if (!subject)
            {
                return reactions;
            }
            var status = subject.ComputeStatus();
            var reactionEngageAbilities = status.Abilities.OfType<ReactionAbility>();
            foreach (var a in reactionEngageAbilities)
            {
                // Judge decides whether this ability triggers for the given attacker status and
                // damage result.
                if (!a.Judge(subject, targetAttackStatus, resultType))
                {
                    continue;
                }
                Unit actionTarget;
                // An attack reaction targets the attacker and is dropped if the attacker is
                // outside the ability's range. Any other reaction targets the subject itself.
                if (a.Type == EngageAbilityType.Attack)
                {
                    actionTarget = targetAttackStatus.unit;
                    var range = subject.Battle.BattleField.ComputeAbilityRange(subject, a);
                    if (!range.Contains(targetAttackStatus.unit.position))
                    {
                        continue;
                    }
                }
                else
                {
                    actionTarget = subject;
                }
                reactions.Add(new ReactionParameter(subject, a, actionTarget));
            }
            // Shuffled so triggered reactions come out in random order.
            RandomUtil.Shuffle(ref reactions);
            return reactions;
        }

        public static List<ReactionParameter> GenerateCoveringFires(EngageExpectation expectation)
        {
            var reactions = new List<ReactionParameter>();
            // Only attack abilities draw covering fire.
            if (expectation.attacker.ability.Type != EngageAbilityType.Attack)
            {
                return reactions;
            }
            // A copy of the battle's unit list is shuffled, so the battle's own list is not
            // reordered.
            var allUnits = new List<Unit>(expectation.attacker.unit.Battle.AllUnits);
            RandomUtil.Shuffle(ref allUnits);
            foreach (var currentUnit in allUnits)
            {
                if (currentUnit == expectation.attacker.unit)
                {
                    continue;
                }
                // Units that are targets of the attack never cover, because the builders keys are
                // the attack's targets.
                if (expectation.builders.ContainsKey(currentUnit))
                {
                    continue; // not covering fire, event target
                }
                // Each coverer gets its own random order of targets and abilities. A coverer adds
                // one reaction per ability and in-range, judged target, so one unit can contribute
                // several entries.
                var destinations = expectation.builders.Keys.ToList();
                RandomUtil.Shuffle(destinations);
                var status = currentUnit.ComputeStatus();
                var abilities = status.Abilities.OfType<CoveringAbility>().ToList();
                RandomUtil.Shuffle(abilities);
                foreach (var ability in abilities)
                {
                    var range = currentUnit.Battle.BattleField.ComputeAbilityRange(currentUnit, ability);
                    foreach (var destination in destinations)
                    {
                        if (!range.Contains(destination.position))
                        {
                            continue;
                        }
                        if (!ability.Judge(currentUnit, expectation.attacker, destination))
                        {
                            continue;
                        }
                        reactions.Add(new ReactionParameter(
                            currentUnit,
                            ability,
                            destination
                        ));
                    }
                }
            }
            return reactions;
        }

        /// <summary>
        /// Re-evaluated at action time, so a subject or target destroyed after generation makes the
        /// reaction yield no action.
        /// </summary>
        bool IsEnable
        {
            get
            {
                if (!subject)
                {
                    return false;
                }
                if (!actionTarget)
                {
                    return false;
                }
                if (!ability.IsEnable(subject, false, false))
                {
                    return false;
                }
                return true;
            }
        }

        public EngageAction TryGenerateAction()
        {
            if (!IsEnable)
            {
                return null;
            }
            // Aims at the position the target holds now, not the one it held when the reaction was
            // generated.
            return new EngageAction(
                subject,
                ability,
                actionTarget.position
            );
        }
    }
}
