/*
 * Builds one unit's engagement at a target position and applies it later. The constructor swaps in
 * a position-specific override ability when one exists, then finds the targets and the affected
 * area. It also rolls the whole outcome through EngageExpectation at once, so Execute applies an
 * already decided result and does not roll again. Execute runs in this order: addition pre-hooks,
 * HP and LP snapshot, damage and heals with log lines, absorption heal, second snapshot, state
 * application, reaction list, then cell state changes over the area.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using TORVAVIA;

namespace TORVAVIA.Battles {
    public class EngageAction : Action {
        public readonly Point2 position;
        public readonly EngageExpectation engageExpectation;
        public readonly EngageExpectation.Result engageResult;
        /// <summary>
        /// Cells covered by the ability around position; Execute later uses them for cell state
        /// changes.
        /// </summary>
        public readonly HashSet<Point2> area;

        /// <summary>
        /// base receives the ability as passed in. The override chosen below only affects the
        /// status, area and expectation built in this constructor.
        /// </summary>
        public EngageAction(Unit unit, EngageAbility ability, Point2 position, List<Unit> targets = null) : base(unit, ability) {
            this.position = position;
            if (ability is ActiveEngageAbility) {
                var activeEngageAbility = ((ActiveEngageAbility)ability).GetOverrideAbility(unit, position);
                if (activeEngageAbility != null) {
                    ability = activeEngageAbility;
                }
            }
            var engageAbilityStatus = new UnitAttackStatus(unit, ability);
            if (targets == null) {
                // Without explicit targets, both targets and area come from the battle. When
                // targets are given, only the area is computed, with its maximum taken from the
                // ability's 射程 status.
                targets = unit.Battle.ComputeAbilityTargets(position.x, position.y, engageAbilityStatus, out area);
            } else {
                area = unit.Battle.BattleField.ComputeRange(position.x, position.y, ability.area.Min, ability.area.GetMax(engageAbilityStatus.status.FinalStatus[StatusType.射程]), ability.area.Type, unit);
            }
            engageExpectation = EngageExpectation.Create(engageAbilityStatus, targets);
            // Rolling here means hits, criticals and additions are already decided when the action
            // is constructed, before Execute runs.
            engageResult = engageExpectation.GenerateResult();
        }

        public List<ReactionParameter> Reactions { get; private set; }

        public DamageResult Execute() {
            BaseExecute();
            // Pre-damage hooks of every rolled addition run before the before-life snapshot, so
            // their HP or LP changes are not part of the gauge animation.
            foreach (var unitAdditions in engageResult.additions) {
                var unit = unitAdditions.Key;
                foreach (var addition in unitAdditions.Value) {
                    addition.State.BeforeExecuteDamage(unit, addition.Parameters);
                }
            }

            Unit.Battle.Log.AppendLine(Localization.Get(Unit.Ghost.Name) + "の" + "<color=#" + ColorUtility.ToHtmlStringRGBA(engageExpectation.attacker.ability.LabelColor) + ">" + Localization.Get(engageExpectation.attacker.ability.DisplayName) + "</color>");
            var indent = "    ";
            var sb = new StringBuilder();
            // power.IsZero marks the result so numbers are hidden and additions are logged as 効果
            // rather than 追加効果.
            var result = new DamageResult(engageResult.damages, engageExpectation.attacker.ability.power.IsZero);
            result.SetBeforeLife();
            var allTotalDamage = 0;
            foreach (var kvp in engageResult.damages) {
                foreach (var damage in kvp.Value) {
                    if (damage.ResultType == DamageResultType.Success) {
                        if (damage.Type == DamageType.Damage) {
                            // The totals use the value returned by ExecuteDamage, while the log
                            // line prints the rolled damage.Value.
                            var totalDamage = kvp.Key.ExecuteDamage(damage.Value);
                            if (!result.alwaysZeroDamage) {
                                sb.Append(indent).Append(Localization.Get(kvp.Key.Ghost.Name)).Append("は ").Append(damage.Value).Append(" ダメージ");
                                if (damage.EffectiveType == EffectiveType.Resist) {
                                    sb.Append(" -耐性");
                                } else if (damage.EffectiveType == EffectiveType.Weak) {
                                    sb.Append(" +弱点");
                                }
                                if (damage.Critical == Critical.Success) {
                                    sb.Append(" +クリティカル");
                                }
                                if (damage.Critical == Critical.Strong) {
                                    sb.Append(" +強クリティカル");
                                }
                                if (damage.DivingAttack) {
                                    sb.Append(" +高所ボーナス  防御50％無視");
                                }
                                kvp.Key.Battle.Log.AppendLine(sb.ToString());
                                // Clears the shared builder so the next hit's line starts empty.
                                sb.Length = 0;
                            }
                            if (kvp.Key.HP <= 0) {
                                kvp.Key.Battle.Log.AppendLine(indent + Localization.Get(kvp.Key.Ghost.Name) + "は倒れた");
                            }
                            // TotalDamage counts every target, including the acting unit.
                            // allTotalDamage leaves the acting unit out and feeds the absorption
                            // heal.
                            result.TotalDamage += totalDamage;
                            if (kvp.Key != Unit) {
                                allTotalDamage += totalDamage;
                            }
                        } else {
                            // Heals are applied and logged but add nothing to either total.
                            kvp.Key.ExecuteHeal(damage.Value);
                            if (!result.alwaysZeroDamage) {
                                kvp.Key.Battle.Log.AppendLine(indent + Localization.Get(kvp.Key.Ghost.Name) + "は " + damage.Value + " 回復");
                            }
                        }
                    } else if (damage.ResultType == DamageResultType.Fail) {
                        kvp.Key.Battle.Log.AppendLine(indent + Localization.Get(kvp.Key.Ghost.Name) + "には失敗");
                    }
                }
            }
            if ((engageExpectation.attacker.status.AttackStatus.Factors & FactorTypes.吸収) != 0) {
                // Integer halving: 75 damage dealt to others heals the attacker 37. This runs
                // before SetAfterLife, so the heal shows in the gauge animation.
                var healValue = allTotalDamage / 2;
                Unit.ExecuteHeal(healValue);
            }
            result.SetAfterLife();
            foreach (var kvp in engageResult.additions) {
                var victim = kvp.Key;
                foreach (var stateAddition in kvp.Value) {
                    // Durable states are appended to the victim first, and only then does
                    // OnCreated run for every addition, so each OnCreated call sees all of this
                    // victim's new durable states already in place.
                    var durableState = stateAddition.State as DurableState;
                    if (durableState != null) {
                        victim.stateManager.Append(durableState, false);
                    }
                }
                foreach (var stateAddition in kvp.Value) {
                    stateAddition.State.OnCreated(victim, stateAddition.Parameters);
                }
                foreach (var stateAddition in kvp.Value) {
                    List<Addition> list;
                    // A list is created per victim on first use, so a victim with no additions has
                    // no entry in states.
                    if (!result.states.TryGetValue(victim, out list)) {
                        list = new List<Addition>();
                        result.states[victim] = list;
                    }
                    list.Add(stateAddition);
                    if (!string.IsNullOrEmpty(stateAddition.Label)) {
                        if (result.alwaysZeroDamage) {
                            Unit.Battle.Log.AppendLine(indent + Localization.Get(kvp.Key.Ghost.Name) + "に効果:" + stateAddition.Label);
                        } else {
                            Unit.Battle.Log.AppendLine(indent + Localization.Get(kvp.Key.Ghost.Name) + "に追加効果:" + stateAddition.Label);
                        }
                    }
                }
            }
            {
                Reactions = new List<ReactionParameter>();
                var reactors = engageResult.reactors.Keys.ToList();
                // Reactors act in a random order on each execution, and covering fires are added
                // after all of them.
                RandomUtil.Shuffle(ref reactors);
                foreach (var reactor in reactors) {
                    var reaction = ReactionParameter.GenerateReactions(reactor, engageExpectation.attacker, engageResult.reactors[reactor]);
                    Reactions.AddRange(reaction);
                }
                {
                    var reaction = ReactionParameter.GenerateCoveringFires(engageExpectation);
                    Reactions.AddRange(reaction);
                }
            }

            // Cell states change only when the ability sets one, and only on Land cells in the
            // area; Dispel resets them to Default.
            if (engageExpectation.attacker.ability != null) {
                var ability = engageExpectation.attacker.ability;
                if (ability.cellState != CellState.Default) {
                    foreach (var cell in area) {
                        if (Unit.Battle.BattleField.Cells[cell.x, cell.y].MoveType != CellTypes.Land) {
                            continue;
                        }
                        if (ability.cellState == CellState.Dispel) {
                            Unit.Battle.BattleField.Cells[cell.x, cell.y].State = CellState.Default;
                        } else {
                            Unit.Battle.BattleField.Cells[cell.x, cell.y].State = ability.cellState;
                        }
                    }
                }
            }
            return result;
        }
    }
}
