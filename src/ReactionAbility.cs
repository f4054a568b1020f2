/*
 * A reaction ability that may trigger after an attack. The move and action state never blocks it,
 * and it never spends action points. Judge filters each incoming attack by result, immunity, a
 * random roll and element and factor masks, and it returns true only if all of them pass.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
    public class ReactionAbility : EngageAbility, IRangeAbility
    {
        [Header("ReactionParameter")]

        [Range(0.01f, 1), SerializeField]
        float probability;

        [BitMask, SerializeField]
        ElementTypes targetElements;

        [BitMask, SerializeField]
        FactorTypes targetFactors;
        [SerializeField]
        bool targetEvenFailedAction;

        [SerializeField]
        AreaType range;
        [SerializeField]
        float minRange;
        [SerializeField]
        int maxRange;

        public AreaType Range => range;
        public float MinRange => minRange;
        public int MaxRange => maxRange;

        public override Color LabelColor => ColorTheme.PassiveAbility;

        public override bool UseActionPoint => false;

        protected override bool IsEnable(bool moved, bool usedMajorActionAbility)
        {
            return true;//なにもチェックしません
        }

        public bool Judge(Unit user, UnitAttackStatus target, DamageResultType resultType)
        {
            // Failed actions are ignored unless targetEvenFailedAction is set.
            if (!targetEvenFailedAction && resultType == DamageResultType.Fail)
            {
                return false;
            }
            if ((target.status.AttackStatus.Factors & FactorTypes.リアクション無効) != 0)
            {
                return false;
            }
            // A Random.Range(0, 1) roll above probability rejects the reaction, e.g. probability
            // 0.3 triggers about three times in ten.
            if (probability < UnityEngine.Random.Range(0, 1.0f))
            {
                return false;
            }
            // An empty mask accepts any element; otherwise the attack must share at least one bit
            // with it. The factor mask below works the same way.
            if (targetElements != 0)
            {
                if ((targetElements & target.status.AttackStatus.Elements) == 0)
                {
                    return false;
                }
            }
            if (targetFactors != 0)
            {
                if ((targetFactors & target.status.AttackStatus.Factors) == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
