/*
 * Base for one selectability condition on a symbol. Symbol needs every attached condition to be
 * true, and subclasses can reach the sibling Symbol through a cached lookup.
 */
using UnityEngine;

namespace TORVAVIA.SelectStages
{
    [RequireComponent(typeof(Symbol))]
    public abstract class SymbolSelectability : MonoBehaviour
    {
        private Symbol symbol;
        public Symbol Symbol
        {
            get
            {
                return symbol ?? (symbol = GetComponent<Symbol>());
            }
        }

        public abstract bool IsSelectable { get; }
    }
}
