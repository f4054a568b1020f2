/*
 * Predicts how worthwhile an attack ability is against a group of targets as one score, and later
 * rolls the actual outcome. Create builds one DamageBuilder per target through Append, which adds
 * up hit damage, the other damage-type branch and added-effect harm into ExpectScore, then adds
 * the attacker's recoil score. CreateCache instead scores each target on its own under every
 * relative height. GenerateResult reuses the stored builders to generate damages and additions,
 * merges recoils into the attacker's entry and then resolves each target's guard.
 */
using System.Collections.Generic;
using System.Linq;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public class EngageExpectation
    {
        public readonly UnitAttackStatus attacker;
        /// <summary>
        /// Holds one builder per target. Append uses Dictionary.Add, so a target listed twice in
        /// attackees throws.
        /// </summary>
        public readonly Dictionary<Unit, DamageBuilder> builders = new Dictionary<Unit, DamageBuilder>();

        private EngageExpectation(UnitAttackStatus attacker)
        {
            this.attacker = attacker;
            if(attacker.ability.Type == EngageAbilityType.Wait)
            {
                this.ExpectScore = 0;
            }
        }

        /// <summary>
        /// Null means nothing has contributed yet. A Wait ability starts at 0, so it always has a
        /// score. CreateCache drops any position whose score stays null.
        /// </summary>
        public float? ExpectScore { get; private set; }

        public static EngageExpectation Create(UnitAttackStatus attacker, List<Unit> attackees)
        {
            var self = new EngageExpectation(attacker);
            foreach(var attackee in attackees)
            {
                // The height comparison uses the attacker's current cell, so Create scores only
                // the present position.
                var relativePos = RelativePositionUtil.GetRelativePosition(attacker.unit.position, attackee);

                self.Append(attackee, relativePos);
            }

            var recoilScore = self.attacker.RecoilScore;
            // A zero recoil score is not added, so a score that is still null stays null.
            if(recoilScore != 0)
            {
                self.ExpectScore = self.ExpectScore ?? 0;
                self.ExpectScore += recoilScore;
            }

            return self;
        }

        public static Dictionary<Unit, Dictionary<RelativePosition, EngageExpectation>> CreateCache(UnitAttackStatus attacker, List<Unit> attackees)
        {
            var result = new Dictionary<Unit, Dictionary<RelativePosition, EngageExpectation>>();

            foreach(var attackee in attackees)
            {
                var dic = new Dictionary<RelativePosition, EngageExpectation>();

                // 自らの位置が修正する（移動、デバフで）と評価の値が変化するため、全パターンに対して評価を算出しておく
                // 高さ以外の変化は評価しない
                foreach(var relativePos in RelativePositionUtil.all)
                {
                    // A fresh expectation per position keeps scores from different heights and
                    // targets from summing together.
                    var self = new EngageExpectation(attacker);

                    self.Append(attackee, relativePos);

                    if(self.ExpectScore == null)
                    {
                        continue
                            ;
                    }

                    dic.Add(relativePos, self);
                }

                // A target whose score is null at every height is left out of the cache.
                if(dic.Count > 0)
                {
                    result.Add(attackee, dic);
                }
            }

            return result;
        }

        private void Append(Unit attackee, RelativePosition relativePosition)
        {
            var attackeeStatus = attackee.ComputeStatus();

            var builder = new DamageBuilder(attacker.unit.Ghost.Level, attacker, attackeeStatus, attacker.unit.HP, attackee.HP, attackee.Dying, relativePosition);
            // The builder is stored here so GenerateResult can later roll damages from the same
            // setup.
            builders.Add(attackee, builder);

            for(int i = 0; i < attacker.ability.hitCount; i++)
            {
                if(builder.DamageType == DamageType.Damage)
                {
                    var damage = builder.DamageExpectation();

                    // The first hit is capped at the HP left in the target's current life; later
                    // hits are capped only at full HP.
                    var available = attackeeStatus.FinalStatus[StatusType.HP] - attackee.DamageCount;
                    if(i == 0)
                    {
                        damage = Mathf.Clamp(damage, 0, available);
                    }
                    else
                    {
                        damage = Mathf.Clamp(damage, 0, attackeeStatus.FinalStatus[StatusType.HP]);
                    }

                    // 総与ダメージの割合がスコアになる
                    var remainingHP = attackeeStatus.FinalStatus[StatusType.HP] * attackee.LP - attackee.DamageCount;
                    // Example: HP 100, LP 2, DamageCount 30 gives 170 remaining. An expected 80 on
                    // the first hit is clamped to 70 and scores about 0.41. A zero remainder
                    // scores 0.
                    var ratio = (remainingHP != 0) ? damage / remainingHP : 0f;

                    // 味方へ加えるときは正負逆（正の値に変換）
                    if(attackee.Party == attacker.unit.Party)
                    {
                        // Damaging one's own party flips the sign and doubles it, so each point
                        // lost on an ally outweighs a point dealt to an enemy.
                        ratio *= -2f;
                    }

                    // A zero ratio is skipped so that it cannot turn a null score into 0.
                    if(ratio != 0)
                    {
                        this.ExpectScore = this.ExpectScore ?? 0;
                        this.ExpectScore += ratio;
                    }
                }
                else
                {
                    var damage = builder.DamageExpectation();

                    // For other damage types, the amount is limited to the target's DamageCount
                    // and measured against full HP. For example, 40 against DamageCount 25 and HP
                    // 100 gives 0.25, made negative on an enemy.
                    var value = Mathf.Min(damage, attackee.DamageCount);

                    var ratio = value / attackeeStatus.FinalStatus[StatusType.HP];

                    // 敵へ加えるときは正負逆
                    if(attackee.Party != attacker.unit.Party)
                    {
                        ratio *= -1f;
                    }

                    // 役割に応じて増減
                    if(ratio > 0)
                    {
                        // Only positive ratios are scaled: an Attacker acting on an Attacker gives
                        // ×1.5, a non-Attacker acting on a non-Attacker gives ÷1.5, and mixed
                        // pairs stay unchanged.
                        if(attacker.unit.Role == RoleType.Attacker)
                        {
                            if(attackee.Role == RoleType.Attacker)
                            {
                                ratio *= 1.5f;
                            }
                        }
                        else if(attackee.Role != RoleType.Attacker)
                        {
                            ratio /= 1.5f;
                        }
                    }

                    if(ratio != 0)
                    {
                        this.ExpectScore = this.ExpectScore ?? 0;
                        this.ExpectScore += ratio;
                    }
                }
            }

            {
                // One weight from the builder for the ability's hit count applies to every added
                // effect on this target.
                var addToTargetProbability = builder.GetAnyProbability(attacker.ability.hitCount);

                // 付帯効果
                foreach(var addition in builder.Additions)
                {
                    if(addition.Resisted) { continue; }
                    // Unlike the hit loop, any addition that is not resisted makes the score
                    // non-null, even when its harm is 0.
                    var harm = addition.addition.State.GetHarmScore(attackee, addition.addition.Parameters);

                    harm *= (addToTargetProbability * addition.Probability);

                    // 味方に加えるときは正負逆（正の値に変換）
                    if(attackee.Party == attacker.unit.Party)
                    {
                        harm *= -1;
                    }

                    // 対象の役割に応じて増感
                    if(attackee.Role == RoleType.Attacker)
                    {
                        if(harm > 0)
                        {
                            harm *= 1.5f;
                        }
                    }

                    this.ExpectScore = this.ExpectScore ?? 0;
                    this.ExpectScore += harm;
                }
            }

            // The cap applies to the running total, including earlier targets. Two enemies scoring
            // 0.8 each leave 1.0 rather than 1.6. Ally targets do not trigger it, and the recoil
            // score in Create is added after it.
            if(attackee.Party != attacker.unit.Party)
            {
                var score = this.ExpectScore;
                if(score != null)
                {
                    this.ExpectScore = Mathf.Min((float)score, 1.0f);
                }
            }
        }

        /// <summary>
        /// Per-unit outcome maps. counters and reactors get entries only for Damage-type targets
        /// when hitCount is above 0.
        /// </summary>
        public class Result
        {
            public Dictionary<Unit, List<Damage>> damages = new Dictionary<Unit, List<Damage>>();
            public Dictionary<Unit, HashSet<Addition>> additions = new Dictionary<Unit, HashSet<Addition>>();
            public Dictionary<Unit, CounterAbility> counters = new Dictionary<Unit, CounterAbility>();
            public Dictionary<Unit, DamageResultType> reactors = new Dictionary<Unit, DamageResultType>();
        }

        public Result GenerateResult()
        {
            var result = new Result();

            foreach(var pair in builders)
            {
                var attackee = pair.Key;
                var builder = pair.Value;

                HashSet<Addition> additions;
                var damages = builder.GenerateDamages(out additions, attacker.ability.hitCount);
                result.damages.Add(attackee, damages);
                result.additions.Add(attackee, additions);
            }

            // The attacker can also be one of the targets, so recoils are merged into its existing
            // set instead of added as a second key.
            if(result.additions.ContainsKey(attacker.unit))
            {
                result.additions[attacker.unit].UnionWith(GenerateRecoils());
            }
            else
            {
                result.additions.Add(attacker.unit, GenerateRecoils());
            }

            // 対象ごとのガード判定
            foreach(var pair in builders)
            {
                var attackee = pair.Key;
                var builder = pair.Value;

                // 物理攻撃なら手数分の処理を行う
                if(builder.DamageType == DamageType.Damage && attacker.ability.hitCount > 0)
                {
                    List<Damage> damages;
                    result.damages.TryGetValue(attackee, out damages);

                    // ガード中で、威力が0でない、ガードの構えが大きい順に判定
                    var counters = from a in builder.attackeeStatus.Abilities.OfType<CounterAbility>()
                                   orderby a.Guard descending
                                   select a;
                    // Counters are tried in descending Guard order. The first that passes every
                    // check guards all of this target's damages and stops the loop, so at most one
                    // counter is recorded per target.
                    foreach(var counter in counters)
                    {
                        if(damages.All(a => a.ResultType == DamageResultType.Fail))
                        {
                            continue;   // 攻撃が全て失敗していたらガード行動を発動しない
                        }
                        if(attacker.ability.PowerIsZero && counter.Guard < 1)
                        {
                            continue;   // 威力0はガードが無効
                        }
                        if(!counter.IsEnable(attackee, false, false))
                        {
                            continue;
                        }
                        if(!counter.Judge(attacker.status.AttackStatus))
                        {
                            continue;
                        }

                        foreach(var damage in damages)
                        {
                            damage.ExecuteGuard(counter.Guard);
                        }

                        // 完全ガードなら付帯効果が無効
                        if(counter.Guard == 1)
                        {
                            // A Guard of 1 removes the target's whole additions entry. For an
                            // attacker that targets itself, this also drops its recoils.
                            result.additions.Remove(attackee);
                        }

                        result.counters.Add(attackee, counter);
                        break;
                    }

                    // 攻撃が成功したかどうか
                    if(damages.All(a => a.ResultType == DamageResultType.Fail) == false)
                    {
                        // The outcome is read after guarding: Success if at least one damage did
                        // not end as Fail.
                        result.reactors.Add(attackee, DamageResultType.Success);
                    }
                    else
                    {
                        result.reactors.Add(attackee, DamageResultType.Fail);
                    }
                }
            }

            return result;
        }

        private HashSet<Addition> GenerateRecoils()
        {
            var recoils = new HashSet<Addition>();

            // Each recoil is rolled independently. Probability 0 never applies, and 0.3 applies
            // about three times in ten.
            if(attacker.status.AttackStatus.RecoilCount > 0)
            {
                foreach(var addition in attacker.status.AttackStatus.Recoils)
                {
                    if(addition.Probability > Random.Range(0f, 1f))
                    {
                        recoils.Add(addition);
                    }
                }
            }

            return recoils;
        }
    }
}
