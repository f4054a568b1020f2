/*
 * Turns an inspector-edited array of element and value pairs into a FloatDictionary keyed by
 * element.
 */
using MiniJSON;
using System;
using UnityEngine;

namespace TORVAVIA
{
    [System.Serializable]
    public class FloatElement
    {
        [SerializeField]
        private ElementFloatPair[] values;

        /// <summary>
        /// Returns null, not an empty dictionary, when nothing was set. Otherwise it stores the
        /// pairs in array order.
        /// </summary>
        public FloatDictionary<ElementTypes> TryConvert()
        {
            if (this.values == null) { return null; }
            if (this.values.Length == 0) { return null; }
            var result = new FloatDictionary<ElementTypes>();
            foreach (var val in this.values)
            {
                result[val.status] = val.value;
            }
            return result;
        }

        [System.Serializable]
        private struct ElementFloatPair
        {
            public ElementTypes status;
            public float value;
        }
    }
}
