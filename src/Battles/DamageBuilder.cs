/*
 * Turns one attacker's ability and stats against one target into a stored hit chance, critical
 * chance, damage or heal range and list of state-addition chances, all computed once in the
 * constructor. GenerateDamages then rolls against those stored numbers for a given number of hits.
 * DamageExpectation, GetAnyProbability and ValueForExpectation read the same numbers without
 * rolling. Elements, height, defense, weapon multipliers and absorption are applied in a set
 * order, so later steps see values already changed by earlier ones; for example, the absorb check
 * turns an already defense-reduced value into a heal.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TORVAVIA;

namespace TORVAVIA.Battles {
    public class DamageBuilder {
        public readonly int CriticalAccuracy;
        public readonly int Accuracy;
        public readonly DamageType DamageType;
        public readonly int MinValue;
        public readonly int MaxValue;
        public readonly List<AdditionBuilder> Additions;
        private readonly EffectiveType effectiveType;
        /// <summary>
        /// Set only when a physical attack from higher ground halved defense. It is cleared again
        /// when the final attack is 魔法-only or when defense was not subtracted.
        /// </summary>
        private readonly bool divingAttack;
        public readonly bool lowAttackPenalty;
        /// <summary>
        /// When set, hits are generated only if at least one addition lands; otherwise a single
        /// failed zero-value Damage is returned.
        /// </summary>
        private readonly bool onlyAdditionalEffect;
        public readonly UnitStatus attackeeStatus;
        private readonly bool criticalIsStrong;

        public DamageBuilder(int attackerLevel, UnitAttackStatus attackerStatus, UnitStatus attackeeStatus, int attackerHP, int attackeeHP, bool attackeeIsDied, RelativePosition relativePosition) {
            var ability = attackerStatus.ability;
            this.attackeeStatus = attackeeStatus;
            onlyAdditionalEffect = attackerStatus.ability.OnlyAdditionalEffect;

            // ダメージ種類
            DamageType = attackerStatus.ability.Type == EngageAbilityType.Attack ? DamageType.Damage : DamageType.Heal;
            // 属性
            var elements = attackerStatus.status.AttackStatus.Elements & (ElementTypes.物理 | ElementTypes.魔法);
            // 特効
            if ((attackeeStatus.Families & attackerStatus.status.AttackStatus.AntiFamilies) != FamilyTypes.None) {
                // A target matching the attacker's AntiFamilies always takes damage, even from an
                // ability whose type would heal.
                DamageType = DamageType.Damage;
            }

            // 命中
            if (DamageType == DamageType.Damage) {
                // A downed target gets no evasion subtraction; whether it can be hit at all is
                // decided by the 戦闘不能者対象 check below.
                if (attackeeIsDied) {
                    Accuracy = attackerStatus.ability.accuracy + attackerStatus.status.FinalStatus[StatusType.命中];
                } else {
                    int evasion;
                    // The elements mask picks the evasion: only 物理 uses 回避, only 魔法 uses 魔回避, and
                    // both or neither take the smaller of the two.
                    if (elements == ElementTypes.物理) {
                        evasion = attackeeStatus.FinalStatus[StatusType.回避];
                    } else if (elements == ElementTypes.魔法) {
                        evasion = attackeeStatus.FinalStatus[StatusType.魔回避];
                    } else {
                        evasion = Mathf.Min(attackeeStatus.FinalStatus[StatusType.回避], attackeeStatus.FinalStatus[StatusType.魔回避]);
                    }
                    // For example, ability accuracy 90 plus attacker 命中 20 minus target 回避 15
                    // gives 95, later read as a 95% hit chance.
                    Accuracy = ability.accuracy + attackerStatus.status.FinalStatus[StatusType.命中] - evasion;
                }
            } else if (DamageType == DamageType.Heal) {
                Accuracy = ability.accuracy + attackerStatus.status.FinalStatus[StatusType.命中];
            } else {
                Accuracy = 0;
            }
            // This runs after every branch, so even a heal on a downed unit gets 0 accuracy unless
            // the attacker has 戦闘不能者対象.
            if (attackeeIsDied && (attackerStatus.status.AttackStatus.Factors & FactorTypes.戦闘不能者対象) == 0) {
                Accuracy = 0;
            }

            // クリティカル
            CriticalAccuracy = ability.criticalAccuracy + attackerStatus.status.FinalStatus[StatusType.必殺];

            int effectiveDefense = attackeeStatus.FinalStatus[StatusType.防御];
            int effectiveMDefense = attackeeStatus.FinalStatus[StatusType.魔防];

            // 攻撃者の命中補正
            if ((elements & ElementTypes.物理) != 0) {
                // Any attack whose elements include 物理 is affected by height here. Attacking
                // downward halves only the 防御 copy, so a mixed attack still takes the smaller of
                // that and 魔防 later.
                if (relativePosition == RelativePosition.HigherToLower) {
                    if ((attackeeStatus.SpecialPowerTypes & SpecialPowerTypes.高度差ボーナスキャンセル) == 0) {
                        effectiveDefense /= 2;
                        divingAttack = true;
                    }
                } else if ((attackerStatus.status.AttackStatus.Factors & FactorTypes.低所ペナルティなし) == 0) {
                    if (relativePosition == RelativePosition.LowerToHigher) {
                        // Integer math: 95 accuracy becomes 95 * 75 / 100 = 71, and the
                        // VeryLowerToHigher branch gives 95 / 2 = 47.
                        Accuracy = Accuracy * 75 / 100;
                        lowAttackPenalty = true;
                    } else if (relativePosition == RelativePosition.VeryLowerToHigher) {
                        Accuracy = Accuracy / 2;
                        lowAttackPenalty = true;
                    }
                }
            }

            int effectiveAttack;
            if (elements == ElementTypes.物理) {
                effectiveAttack = attackerStatus.status.FinalStatus[StatusType.攻撃];
                effectiveDefense = effectiveDefense;
            } else if (elements == ElementTypes.魔法) {
                effectiveAttack = attackerStatus.status.FinalStatus[StatusType.魔攻];
                effectiveDefense = effectiveMDefense;
                // A 魔法-only attack uses 魔防, which was never halved, so the diving flag set above
                // is withdrawn.
                divingAttack = false;
            } else {
                effectiveAttack = Mathf.Max(attackerStatus.status.FinalStatus[StatusType.攻撃], attackerStatus.status.FinalStatus[StatusType.魔攻]);
                effectiveDefense = Mathf.Min(effectiveDefense, effectiveMDefense);
            }

            // ダメージ計算
            var preValue = effectiveAttack * ability.power.value / 100;
            // The flat terms are added before the split by hitCount. For example, attack 120 at
            // power.value 150 gives 180, and with hitCount 2 each hit is worth 90.
            preValue += (attackerLevel + 4) * ability.power.MoneyPower;
            preValue += ability.power.constValue;
            preValue += (int)(attackerHP * ability.power.rateValueOfAttackerHP);
            preValue += (int)(attackerStatus.status.FinalStatus[StatusType.HP] * ability.power.rateValueOfAttackerMaxHP);
            preValue += Mathf.FloorToInt(attackeeHP * ability.power.rateValueOfTargetHP);
            preValue += (int)(attackeeStatus.FinalStatus[StatusType.HP] * ability.power.rateValueOfTargetMaxHP);
            if (ability.hitCount > 0) {
                preValue /= ability.hitCount;
            }
            // Defense comes off each hit after the split: 90 minus defense 30 leaves 60. Heals and
            // 防御無視 attacks skip this and lose the diving flag.
            if (DamageType == DamageType.Damage && (attackerStatus.status.AttackStatus.Factors & FactorTypes.防御無視) != FactorTypes.防御無視) {
                preValue -= effectiveDefense;
            } else {
                divingAttack = false;
            }

            // 武器相性
            float attackerBoost = GetAttackerBoost(attackeeStatus, attackerStatus.status);
            float attackeeBoost = GetAttackeeBoost(attackeeStatus, attackerStatus.status, DamageType);
            // This is taken before absorption is checked, so an absorbed attack keeps the target's
            // Weak or Resist label.
            effectiveType = GetEffectiveType(attackeeBoost);
            // Casting truncates toward zero: 60 * 1.2 * 1.5 = 108, and with RandomRange 0.1 the
            // bounds become 97 and 118.
            preValue = (int)(preValue * attackerBoost * attackeeBoost);
            MinValue = (int)(preValue * (1 - ability.power.RandomRange));
            MaxValue = (int)(preValue * (1 + ability.power.RandomRange));

            // 弱点で0になるキャラがいるため
            var minimumValue = 1;
            // The floor is normally 1, so a landed hit deals something, and negative pre-values
            // are raised to it. Zero-power abilities and targets with a zero multiplier may stay
            // at 0.
            if (ability.power.IsZero) {
                minimumValue = 0;
            }
            if (attackeeBoost == 0f) {
                minimumValue = 0;
            }
            MinValue = Mathf.Max(MinValue, minimumValue);
            MaxValue = Mathf.Max(MaxValue, minimumValue);

            // 属性吸収
            if ((attackerStatus.status.AttackStatus.Elements & attackeeStatus.AbsorbElements) != ElementTypes.None) {
                // Absorption flips the result to a heal only after the whole damage calculation.
                // The heal amount is therefore the defense-reduced, multiplied value, and
                // criticals are no longer rolled for it.
                DamageType = DamageType.Heal;
            }
            // 強クリティカル
            criticalIsStrong = (attackerStatus.status.AttackStatus.Factors & FactorTypes.強クリティカル) != 0;

            Additions = new List<AdditionBuilder>();
            if (attackerStatus.status.AttackStatus.AdditionCount > 0) {
                foreach (var addition in attackerStatus.status.AttackStatus.Additions) {
                    int resist;
                    // A resisted state gets int.MaxValue, so subtracting 50 below still leaves it
                    // at or above 100, and Resisted stays true.
                    if ((attackeeStatus.Resists & addition.State.Type) != 0) {
                        resist = int.MaxValue;
                    } else if (!addition.State.Harm) {
                        // Non-harmful states ignore 抵抗. With 追加効果確率アップ this becomes -50, which
                        // scales the chance by 1.5 before clamping.
                        resist = 0;
                    } else {
                        resist = attackeeStatus.FinalStatus[StatusType.抵抗];
                    }
                    if ((attackerStatus.status.AttackStatus.Factors & FactorTypes.追加効果確率アップ) == FactorTypes.追加効果確率アップ) {
                        resist -= 50;
                    }
                    var additionBuilder = new AdditionBuilder(addition, resist);
                    Additions.Add(additionBuilder);
                }
            }
        }

        public int ValueForExpectation {
            // Integer midpoint of the range, truncated: 97 and 118 give 107.
            get { return (MinValue + MaxValue) / 2; }
        }

        /// <summary>
        /// Additions are rolled once for the whole call, not per hit. Random.Range(0, 100) yields 0
        /// to 99, so a PercentProbability of 28 lands on 28 of 100 rolls.
        /// </summary>
        public List<Damage> GenerateDamages(out HashSet<Addition> additions, int count) {
            additions = new HashSet<Addition>();
            foreach (var additionBuilder in Additions) {
                if (additionBuilder.PercentProbability > UnityEngine.Random.Range(0, 100)) {
                    additions.Add(additionBuilder.addition);
                }
            }

            var damages = new List<Damage>();
            if (onlyAdditionalEffect && additions.Count == 0) {
                // count is ignored in this branch, and exactly one failed Damage is returned.
                damages.Add(new Damage(DamageType, 0, DamageResultType.Fail, Critical.Fail, effectiveType, divingAttack));
            } else {
                for (var i = 0; i < count; i++) {
                    damages.Add(GenerateDamage());
                }
                // Landed additions are discarded when no hit succeeded, so states only apply
                // alongside at least one successful hit.
                if (!damages.Any(a => a.ResultType == DamageResultType.Success)) {
                    additions.Clear();
                }
            }
            return damages;
        }

        private Damage GenerateDamage() {
            // Random.Range on ints excludes its upper bound, so the +1 makes MaxValue reachable;
            // 97 to 118 gives 22 possible values.
            var value = MinValue + UnityEngine.Random.Range(0, MaxValue - MinValue + 1);
            Critical critical;
            DamageResultType damageResult;
            // Accuracy of 100 or more always hits, and 0 or less never does. On a miss the rolled
            // value is still returned, but the hit is marked Fail.
            if (Accuracy > UnityEngine.Random.Range(0, 100)) {
                damageResult = DamageResultType.Success;
                if (DamageType == DamageType.Damage && CriticalAccuracy > UnityEngine.Random.Range(0, 100)) {
                    critical = criticalIsStrong ? Critical.Strong : Critical.Success;
                    value = (int)(value * CriticalBoost);
                } else {
                    critical = Critical.Fail;
                }
            } else {
                critical = Critical.Fail;
                damageResult = DamageResultType.Fail;
            }
            if (value < 0) {
                value = 0;
            }
            return new Damage(DamageType, value, damageResult, critical, effectiveType, divingAttack);
        }

        public float DamageExpectation() {
            float damage = (MaxValue + MinValue) / 2f;
            // Continuing the earlier example, the midpoint 107.5 times a 71% hit chance gives
            // about 76.3 before the critical factor.
            damage *= Mathf.Clamp01(Accuracy / 100f);
            // This is the mean critical multiplier, with the critical chance held to 0..100. At
            // 1.5x and 20% critical it is (30+80)/100 = 1.1.
            var criticalAccuracy = Mathf.Clamp(CriticalAccuracy, 0, 100);
            damage *= (CriticalBoost * criticalAccuracy + (100 - criticalAccuracy)) / 100f;
            return damage;
        }

        public float GetAnyProbability(int hitCount) {
            // Chance that at least one of hitCount independent hits lands: at 71% with two hits it
            // is 1 - 0.29 * 0.29, about 0.916.
            var hitProbability = Mathf.Clamp(Accuracy / 100f, 0f, 1f);
            return 1f - Mathf.Pow(1f - hitProbability, hitCount);
        }

        private float CriticalBoost {
            get { return criticalIsStrong ? 2f : 1.5f; }
        }

        private static EffectiveType GetEffectiveType(float attackeeDamageBoost) {
            // Heals always get a multiplier of exactly 1, so they are always Normal.
            if (attackeeDamageBoost > 1f) {
                return EffectiveType.Weak;
            } else if (attackeeDamageBoost < 1f) {
                return EffectiveType.Resist;
            } else {
                return EffectiveType.Normal;
            }
        }

        /// <summary>
        /// Product of the attacker's own element and factor multipliers for its attack; the
        /// target's status is not read.
        /// </summary>
        private static float GetAttackerBoost(UnitStatus attackeeStatus, UnitStatus attackerStatus) {
            var elementsBoost = attackerStatus.GetAttackElementsBoost(attackerStatus.AttackStatus.Elements);
            var factorsBoost = attackerStatus.GetAttackFactorsBoost(attackerStatus.AttackStatus.Factors);
            return elementsBoost * factorsBoost;
        }

        private static float GetAttackeeBoost(UnitStatus attackeeStatus, UnitStatus attackerStatus, DamageType damageType) {
            // Heals skip the target's element, factor and anti-family multipliers entirely.
            if (damageType == DamageType.Heal) {
                return 1f;
            }
            var elementsBoost = attackeeStatus.GetDefenseElementsBoost(attackerStatus.AttackStatus.Elements);
            var factorsBoost = attackeeStatus.GetDefenseFactorsBoost(attackerStatus.AttackStatus.Factors);
            var antiBoost = attackeeStatus.GetAntiFamiliesBoost(attackerStatus.AttackStatus.AntiFamilies);
            return elementsBoost * factorsBoost * antiBoost;
        }

        /// <summary>
        /// Pairs one state addition with the target's resist value; the chance is derived on each
        /// read rather than stored.
        /// </summary>
        public class AdditionBuilder {
            public readonly Addition addition;
            private readonly int resist;

            public AdditionBuilder(Addition addition, int resist) {
                this.addition = addition;
                this.resist = resist;
            }

            public bool Resisted {
                get { return resist >= 100; }
            }

            public int PercentProbability {
                get { return Mathf.FloorToInt(Probability * 100f); }
            }

            public float Probability {
                get {
                    if (Resisted) {
                        return 0f;
                    }
                    // Base probability 0.4 against resist 30 gives 0.4 * 0.7 = 0.28, so
                    // PercentProbability is 28. Negative resist raises the chance, capped at 1.
                    return Mathf.Clamp01(addition.Probability * ((100 - resist) / 100f));
                }
            }
        }
    }
}
