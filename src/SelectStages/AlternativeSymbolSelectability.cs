/*
 * Makes a symbol selectable only while another symbol, set in the inspector, is not cleared.
 */
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class AlternativeSymbolSelectability : SymbolSelectability
    {
        [SerializeField]
        private Symbol otherSymbol;

        public override bool IsSelectable
        {
            get
            {
                // Clearing the other symbol locks this one, and otherSymbol must be assigned for
                // the read to work.
                return !otherSymbol.IsCleared;
            }
        }
    }
}
