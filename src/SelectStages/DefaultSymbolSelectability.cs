/*
 * Lets a symbol be selected only until its own chapter is cleared.
 */
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class DefaultSymbolSelectability : SymbolSelectability
    {
        public override bool IsSelectable
        {
            get
            {
                return !Symbol.IsCleared;
            }
        }
    }
}
