/*
 * A movement command ability. It exposes the cell types a unit may cross or favour, whether it may
 * pass enemies, whether it may ignore cell cost, and a range type with an offset. It is
 * unavailable once the unit has moved or while its computed status has マヒ. It never spends action
 * points, MP, money or items.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA
{
    public class MoveAbility : Ability, ICommandAbility, IActionAbility
    {
        [Header("MoveAbility")]

        [SerializeField]
        bool castName;

        /// <summary>
        /// Starts with the default traversable cell types, while properCellTypes starts empty.
        /// </summary>
        [BitMask, SerializeField]
        CellTypes traversableCellTypes = CellTypes.DefaultTraversableCellTypes;
        [BitMask, SerializeField]
        CellTypes properCellTypes;

        [SerializeField]
        bool acrossEnemy;

        [SerializeField]
        bool ignoreCellCost;

        [SerializeField]
        MoveRangeType rangeType;
        [SerializeField]
        int rangeOffset;

        public CellTypes TraversableCellTypes => traversableCellTypes;
        public CellTypes ProperCellTypes => properCellTypes;
        public bool AcrossEnemy => acrossEnemy;
        public bool IgnoreCellCost => ignoreCellCost;

        public MoveRangeType RangeType => rangeType;
        public int RangeOffset => rangeOffset;

        public override Color LabelColor => ColorTheme.MoveAbility;

        public string CastName => castName ? Localization.Get(DisplayName) : null;

        /// <summary>
        /// The main-ability flag is not checked, so moving stays possible after the unit has used
        /// an action.
        /// </summary>
        public bool IsEnable(Unit unit, bool moved = false, bool usedMainAbility = false)
        {
            if (moved) return false;

            UnitStatus computedStatus = unit.ComputeStatus();
            if ((computedStatus.SpecialPowerTypes & SpecialPowerTypes.マヒ) != 0) return false;
            return true;
        }

        public bool UseActionPoint => false;
        public bool IsWaitAbility => false;
        public bool IsMajorActionAbility => false;

        /// <summary>
        /// 移動コマンドは無視できない
        /// </summary>
        public bool ForceEnable => false;
        public int MPCost => 0;//常に0
        public int GetMoneyCost(int unitLevel) => 0;
        public int CastCount => 0;
        public Article ConsumeArticle => null;
    }
}
