/*
 * A passive ability that grants status bonuses while its conditions hold. The conditions are a
 * life-ratio range, an action-point ceiling and, optionally, an ally of a given shell type in
 * battle. IsSecondPass reports whether any condition differs from its no-limit default.
 * JudegePassiveStatusCondition checks the current values against those conditions.
 */
using UnityEngine;
using System.Linq;

namespace TORVAVIA
{
    /// <summary>
    /// パッシブスキル
    /// </summary>
    public class PassiveAbility : Ability
    {
        [Header("Passive Ability")]

        [SerializeField, Range(0.01f, 1)]
        float conditionMaxNormalizedLife = 1;

        [SerializeField, Range(0, 1)]
        float conditionMinNormalizedLife;

        [SerializeField]
        float conditionMaxActionPoint = float.MaxValue;

        [SerializeField]
        bool hasConditionFriend;
        [SerializeField]
        ShellType conditionFriend;

        [SerializeField]
        UnitStatusSource[] passiveStatusSources;

        UnitStatus[] _passiveStatuses;

        /// <summary>
        /// Converted on first access and cached.
        /// </summary>
        public UnitStatus[] PassiveStatuses =>
            _passiveStatuses ?? (_passiveStatuses = passiveStatusSources.Select(a => a.Convert()).ToArray());

        public override Color LabelColor => ColorTheme.PassiveAbility;

        /// <summary>
        /// [NOTE]
        /// 2回目の計算に必要か
        /// </summary>
        public bool IsSecondPass
        {
            // Returns true as soon as one condition is narrower than its default, e.g.
            // conditionMaxNormalizedLife 0.5 gives true, while all defaults give false.
            get
            {
                //　0<=a<=1
                //右の数は　問わない条件　を表している。
                if (conditionMaxNormalizedLife < 1) return true;

                //　0<=a<=1
                //右の数は　問わない条件　を表している。
                if (conditionMinNormalizedLife > 0) return true;

                //右の数は　問わない条件　を表している。
                if (conditionMaxActionPoint < float.MaxValue) return true;

                if (hasConditionFriend) return true;

                return false;
            }
        }

        /// <summary>
        /// The bounds are inclusive, e.g. lifeRate 0.3 passes with a maximum of 0.5 and a minimum
        /// of 0.
        /// </summary>
        public bool JudegePassiveStatusCondition(float lifeRate, PartyType selfParty, float actionPoint)
        {
            if (lifeRate > conditionMaxNormalizedLife) return false;
            if (lifeRate < conditionMinNormalizedLife) return false;
            if (actionPoint > conditionMaxActionPoint) return false;

            if (hasConditionFriend)
            {
                // With no running Battle the friend condition cannot be met, so the check fails.
                if (!Battle.Instance) return false;
                if (!Battle.Instance.AllUnits.Any(a => a.Party == selfParty && a.Ghost.Shell.ShellType == conditionFriend)) return false;
            }

            return true;
        }
    }
}
