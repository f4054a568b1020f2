/*
 * Holds inspector-editable parallel arrays of status types and values, which are turned into an
 * IntStatus when loaded.
 */
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// inspectorでの入力を容易にするためにそのままではIntStatusに変換出来ないデータを保持する独自型
    /// ロード時にIntStatusに変換して使う
    /// </summary>
    [System.Serializable]
    public class IntStatusSource
    {
        [SerializeField]
        private StatusType[] keys;
        [SerializeField]
        private int[] values;

        /// <summary>
        /// IntStatusに変換します
        /// nullかempty状態であればnullを返します
        /// </summary>
        /// <returns></returns>
        public IntStatus TryConvert()
        {
            if (this.keys == null)
                return null;

            if (this.keys.Length == 0)
                return null;

            var r = new IntStatus();
            // values must be at least as long as keys. If a key repeats, the last value written
            // for it is kept.
            for (int i = 0; i < this.keys.Length; i++)
            {
                r[this.keys[i]] = this.values[i];
            }
            return r;
        }
    }
}
