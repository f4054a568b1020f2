/*
 * Leaves a free-battle symbol selectable at all times, cleared or not.
 */
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class FreeBattleSymbolSelectability : SymbolSelectability
    {
        public override bool IsSelectable
        {
            get
            {
                return true;
            }
        }
    }
}
