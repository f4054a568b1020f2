/*
 * Base class for battle actions that hit an area. The fields configure power, hit count, accuracy,
 * costs, HP limits and effects. The public IsEnable runs a fixed chain of checks against a unit,
 * and any failing check returns false. Subclasses add their own move and action rule through the
 * protected IsEnable, and they say whether the ability spends an action point.
 * GetDisplayPowerString turns the Power struct into the power text shown in the UI, or into a
 * placeholder when the power depends on runtime values.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
    public abstract class EngageAbility : Ability, IActionAbility
    {
        #region SerializeField

        [Header("ActionAbility")]

        [SerializeField]
        EngageAbilityType type;

        [SerializeField]
        bool castName;

        public Power power;

        [Range(-100, 100)]
        public int criticalAccuracy;

        [SerializeField]
        int castCount;

        [SerializeField]
        int mpCost;

        /// <summary>
        /// minNormalizedHP and maxNormalizedHP form an inclusive range that the unit's normalized
        /// HP must fall in for IsEnable to pass.
        /// </summary>
        [SerializeField]
        float minNormalizedHP;

        [SerializeField]
        float maxNormalizedHP;

        /// <summary>
        /// If the unit has any of these states, the ability is disabled; a null array skips the
        /// check.
        /// </summary>
        [SerializeField]
        DurableState[] disablerStates;

        /// <summary>
        /// 攻撃範囲
        /// </summary>
        public Area area;

        /// <summary>
        /// 地形に追加する状態
        /// </summary>
        public CellState cellState;

        /// <summary>
        /// A hitCount of 0 makes GetDisplayPowerString return null; above 1, the base power is
        /// shown split across the hits.
        /// </summary>
        public int hitCount = 1;

        [Range(1.0f, 100.0f)]
        public int accuracy = 100;

        /// <summary>
        /// 攻撃属性
        /// </summary>
        public AttackStatus attackStatus;

        [SerializeField]
        string effectName;

        [SerializeField]
        Article consumeArticle;

        /// <summary>
        /// When set, IsEnable returns true before it runs any other check.
        /// </summary>
        [SerializeField]
        bool forceEnable;

        #endregion

        public abstract bool UseActionPoint { get; }

        protected abstract bool IsEnable(bool moved, bool usedMajorActionAbility);

        public EngageAbilityType Type => type;

        public string CastName => castName ? Localization.Get(DisplayName) : null;

        public int CastCount => castCount;

        public int MPCost => mpCost;

        public Article ConsumeArticle => consumeArticle;

        public bool ForceEnable => forceEnable;

        /// <summary>
        /// The checks run in this order: the subclass rule, dying, the consumed item, money,
        /// disabling states, MP, status flags, the cast count and the HP range.
        /// </summary>
        public bool IsEnable(Unit unit, bool moved, bool usedMajorActionAbility)
        {
            if (forceEnable)
            {
                return true;
            }

            if (!IsEnable(moved, usedMajorActionAbility)) return false;
            if (unit.Dying) return false;

            // A Unity object tests false when null or destroyed, so abilities without a consumed
            // item skip this block.
            if (ConsumeArticle)
            {
                if (unit.Party == PartyType.Friend)
                {
                    if (GameData.Instance.ArticleCounts[ConsumeArticle] <= 0)
                    {
                        return false;
                    }
                }
                else
                {
                    // Units outside the Friend party have no shared inventory, so they are capped
                    // at four uses of the item per unit instead.
                    if (unit.ConsumedArticleCounts[ConsumeArticle] >= 4)
                    {
                        return false;
                    }
                }
            }

            // Abilities that cost money work only for player-controlled Friend units, and the cost
            // grows with the ghost's level, e.g. level 7 needs 700.
            if (power.MoneyPower > 0)//お金を消費する攻撃の時
            {
                if (unit.Party != PartyType.Friend) return false;//自軍のみ対応
                if (!unit.UnderControll) return false;//プレイヤー操作のみ対応

                if (GameData.Instance.Money < GetMoneyCost(unit.Ghost.Level))//所持金が攻撃情報のお金を下回る時
                {
                    return false;
                }
            }

            if (disablerStates != null)
            {
                foreach (var state in disablerStates)
                {
                    if (unit.stateManager.states.ContainsKey(state))
                    {
                        return false;
                    }
                }
            }

            if (unit.MPCount < MPCost) return false;

            UnitStatus computedStatus = unit.ComputeStatus();

            // Magic abilities are blocked by the 魔法使用不可 flag; all other abilities are blocked by
            // マヒ.
            if ((attackStatus.Elements & ElementTypes.魔法) == 0)
            {
                if ((computedStatus.SpecialPowerTypes & SpecialPowerTypes.マヒ) != 0) return false;
            }
            else
            {
                if ((computedStatus.SpecialPowerTypes & SpecialPowerTypes.魔法使用不可) != 0) return false;
            }

            // A castCount of 0 means no limit; otherwise the status offset raises it, e.g.
            // castCount 2 with offset 1 blocks the fourth use.
            if (castCount > 0 && unit.UsedCounts[this] >= castCount + computedStatus.CastableAbilityCountOffset) return false;

            float normalizedHP = unit.GetNormalizedHP(computedStatus);
            if (normalizedHP < minNormalizedHP) return false;
            if (normalizedHP > maxNormalizedHP) return false;

            return true;
        }

        /// <summary>
        /// Returns null when no effect name is set, so callers must null-check it before loading.
        /// </summary>
        public ResourceLoader<AbilityEffect> LoadAbilityEffectAsync()
        {
            if (string.IsNullOrEmpty(effectName)) return null;
            return new ResourceLoader<AbilityEffect>("AbilityEffects/" + effectName);
        }

        public int GetMoneyCost(int unitLevel)
        {
            if (power.MoneyPower <= 0)//使用のコストが無い時
            {
                return 0;//0を返す
            }
            else
            {
                // The money cost is 100 per unit level whenever MoneyPower is positive, no matter
                // how large MoneyPower is.
                return unitLevel * 100;
            }
        }

        /// <summary>
        /// Non-magic abilities have no cast effect; magic ones dim the battle light to half, spawn
        /// the cast effect at the caster's feet and play the spell motion.
        /// </summary>
        public virtual void PlayCastEffect(EffectParameter parameter)
        {
            if ((attackStatus.Elements & ElementTypes.魔法) == 0)
            {
                return;
            }
            Battle.Instance.LightingController.SetVolume(0.5f);
            BattleResource.Instance.CreateMagicCastEffect(parameter.Subject.FootPosition);
            parameter.Subject.PlaySpellMotion();
        }

        public bool PowerIsZero => power.IsZero;

        /// <summary>
        /// True only when the power is entirely zero but the attack status still carries additional
        /// effects.
        /// </summary>
        public bool OnlyAdditionalEffect
        {
            get
            {
                if (!power.IsZero)
                {
                    return false;
                }
                if (attackStatus.AdditionCount > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns "???" when the damage depends on HP, on money, or on both value and constValue
        /// at once, because none of these can be shown as a fixed number.
        /// </summary>
        public string GetDisplayPowerString()
        {
            if (hitCount == 0)
            {
                return null;
            }

            if (power.rateValueOfAttackerHP != 0)
            {
                //攻撃者HP依存
                return "???";
            }
            if (power.rateValueOfAttackerMaxHP != 0)
            {
                //攻撃者HP上限依存
                return "???";
            }
            if (power.rateValueOfTargetHP != 0)
            {
                //対象HP依存
                return "???";
            }
            if (power.rateValueOfTargetMaxHP != 0)
            {
                //対象HP上限依存
                return "???";
            }
            if (power.MoneyPower != 0)
            {
                //所持金依存
                return "???";
            }
            if (power.value != 0 && power.constValue != 0)
            {
                //ステータス＋定数の複合
                return "???";
            }
            // After the check above, at most one of value and constValue is non-zero, so the
            // second assignment never overwrites the first.
            int basePower = 0;

            if (power.value != 0)
            {//威力値１
                basePower = power.value;
            }
            if (power.constValue != 0)
            {//威力値２
                basePower = power.constValue;
            }

            if (basePower == 0) return null;
            if (hitCount == 1) return basePower.ToString();
            // Integer division spreads the power over the hits, e.g. 90 over 3 hits gives "30 x 3"
            // and 100 gives "33 x 3".
            return (basePower / hitCount) + " x " + hitCount;
        }

        [System.Serializable]
        public struct Power
        {
            public int value;
            public int constValue;
            [Range(0, 1)]
            public float rateValueOfTargetHP;
            [Range(0, 1)]
            public float rateValueOfTargetMaxHP;
            [Range(0, 1)]
            public float rateValueOfAttackerHP;
            [Range(0, 1)]
            public float rateValueOfAttackerMaxHP;
            [SerializeField]
            int moneyPower;
            [SerializeField, Range(0.0f, 0.5f)]
            float randomRange;

            public int MoneyPower => moneyPower;
            public float RandomRange => randomRange;
            /// <summary>
            /// randomRange is left out, so an ability that only has randomness still counts as zero
            /// power.
            /// </summary>
            public bool IsZero => (
                value == 0 &&
                constValue == 0 &&
                rateValueOfAttackerHP == 0 &&
                rateValueOfAttackerMaxHP == 0 &&
                rateValueOfTargetHP == 0 &&
                rateValueOfTargetMaxHP == 0 &&
                moneyPower == 0);
        }
    }
}
