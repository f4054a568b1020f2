/*
 * Keeps the shop symbol selectable always, even though the shop clears its chapter on entry.
 */
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    public class ShopSymbolSelectability : SymbolSelectability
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
