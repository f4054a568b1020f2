/*
 * Turns two parallel inspector arrays, factor keys and float values, into a FloatDictionary keyed
 * by factor.
 */
using MiniJSON;
using System;
using UnityEngine;

namespace TORVAVIA
{
    [System.Serializable]
    public class FloatFactor
    {
        [SerializeField]
        private FactorTypes[] keys;

        [SerializeField]
        private float[] values;

        /// <summary>
        /// Returns null when there are no keys. The values array must be at least as long as the
        /// keys array.
        /// </summary>
        public FloatDictionary<FactorTypes> TryConvert()
        {
            if (this.keys == null) { return null; }
            if (this.keys.Length == 0) { return null; }
            var result = new FloatDictionary<FactorTypes>();
            for (int i = 0; i < this.keys.Length; i++)
            {
                result[this.keys[i]] = this.values[i];
            }
            return result;
        }
    }
}
