/*
 * A map symbol that is never an end point, whether or not it has been cleared.
 */
using TORVAVIA.SelectStages;
using UnityEngine;

namespace TORVAVIA
{
    public class OptionalSymbol : Symbol
    {
        public override bool IsEndPoint
        {
            get { return false; }
        }
    }
}
