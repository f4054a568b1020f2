/*
 * A summon ability that places a unit of a configured shell type within a range. Whether it is a
 * major action follows useActionPoint. IsEnable checks the move and action state, uniqueness
 * across the battle, the cast count and MP. It costs no money or items, shows no cast name and
 * reports zero power.
 */
using System.Linq;
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
    /// <summary>
    /// 召還士の召還スキル
    /// </summary>
    public sealed class SummonAbility : Ability, IRangeAbility, ICommandAbility, IActionAbility
    {
        [Header("SummonAbility")]

        [SerializeField]
        ShellType shell;
        [SerializeField]
        bool uniqueUnit;

        [SerializeField]
        float score = 0.5f;

        [SerializeField]
        int castCount;

        [SerializeField]
        bool useActionPoint = true;

        public Area area;

        [SerializeField]
        AreaType range;
        [SerializeField]
        float minRange;
        [SerializeField]
        int maxRange;

        [SerializeField]
        int mpCost;

        public ShellType Shell => shell;

        /// <summary>
        /// 設置したときのスコア 0～1
        /// </summary>
        public float Score => score;

        public bool UseActionPoint => useActionPoint;

        public int CastCount => castCount;

        public AreaType Range => range;
        public float MinRange => minRange;
        public int MaxRange => maxRange;

        public int MPCost => mpCost;

        public int GetMoneyCost(int unitLevel) => 0;

        public string CastName => null;

        public override Color LabelColor => ColorTheme.MoveAbility;

        public Article ConsumeArticle => null;

        public bool IsWaitAbility => false;

        /// <summary>
        /// A summon that spends an action point counts as the major action; otherwise it is minor.
        /// </summary>
        public bool IsMajorActionAbility => UseActionPoint;
        bool IsMinorAbility => !UseActionPoint;

        /// <summary>
        /// 召喚士の召喚コマンドは無視できない
        /// </summary>
        public bool ForceEnable => false;

        public bool PowerIsZero => true;

        public bool IsEnable(Unit unit, bool moved, bool usedMainAbility)
        {
            // Moving blocks only the minor form, but any earlier main ability blocks both forms.
            if (moved && IsMinorAbility) return false;
            if (usedMainAbility) return false;

            if (uniqueUnit)
            {
                // Checks every unit in the battle regardless of party, so one existing unit of
                // that shell type blocks the summon.
                if (unit.Battle.AllUnits.Any(a => a.Ghost.Shell.ShellType == Shell))
                {
                    return false;
                }
            }

            // A castCount of 0 means no limit; otherwise the status offset raises it, as in
            // EngageAbility.
            if (castCount > 0 && unit.UsedCounts[this] >= castCount + unit.ComputeStatus().CastableAbilityCountOffset) return false;
            if (unit.MPCount < MPCost) return false;

            return true;
        }
    }
}
