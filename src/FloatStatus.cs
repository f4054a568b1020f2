/*
 * Turns an inspector-edited array of status and value pairs into a FloatDictionary keyed by status
 * type.
 */
using System;
using UnityEngine;

namespace TORVAVIA
{
    [System.Serializable]
    public class FloatStatus
    {
        [SerializeField]
        private StatusFloatPair[] values;

        /// <summary>
        /// Null or empty input gives null, so callers must check for it. The pairs are stored in
        /// array order.
        /// </summary>
        public FloatDictionary<StatusType> TryConvert()
        {
            if (this.values == null) { return null; }
            if (this.values.Length == 0) { return null; }
            var result = new FloatDictionary<StatusType>();
            foreach (var val in this.values)
            {
                result[val.status] = val.value;
            }
            return result;
        }

        [System.Serializable]
        private struct StatusFloatPair
        {
            public StatusType status;
            public float value;
        }
    }
}
