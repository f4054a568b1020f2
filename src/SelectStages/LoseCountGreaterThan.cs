/*
 * Makes a symbol selectable only once the loss count, which StartBattle raises on a loss, exceeds
 * the inspector value. For example, a value of 2 needs three losses.
 */
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class LoseCountGreaterThan : SymbolSelectability
    {
        [SerializeField]
        private int value;

        public override bool IsSelectable
        {
            get
            {
                return GameData.Instance.WorstedCount > value;
            }
        }
    }
}
