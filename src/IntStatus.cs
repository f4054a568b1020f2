/*
 * Stores one int per StatusType in an array indexed by the enum's integer value, and any type
 * never set reads as 0. The array is allocated only when a nonzero value is written or Add sums a
 * populated source into it. Enumeration yields only nonzero entries, so an empty instance holds no
 * array at all.
 */
using System.Collections;
using System.Collections.Generic;

namespace TORVAVIA
{
    /// <summary>
    /// 整数のステータス値用Collection
    /// スマホ向けに特殊化＋最適化
    /// </summary>
    public class IntStatus : IEnumerable<KeyValuePair<StatusType, int>>
    {
        /// <summary>
        /// Sets the array size. Indexing by (int)key requires the StatusType values to run from 0
        /// with no gaps below this count.
        /// </summary>
        private static readonly int Length = System.Enum.GetValues(typeof(StatusType)).Length;

        private int[] values;
        public IntStatus()
        {
        }

        private int[] Values
        {
            get
            {
                if (this.values == null)
                    this.values = new int[Length];
                return this.values;
            }
        }

        public void Add(IntStatus source)
        {
            if (source == null)
                return;

            // A source that never allocated adds nothing, so it is skipped and this instance stays
            // unallocated.
            if (source.values == null)
                return;

            for (int i = 0; i < this.Values.Length; i++)
            {
                this.Values[i] = this.Values[i] + source.Values[i];
            }
        }

        public int this[StatusType key]
        {
            get
            {
                if (this.values == null)
                    return 0;
                else
                    return this.values[(int)key];
            }
            set
            {
                // Writing 0 to an unallocated instance is skipped, since reads already return 0.
                if (value == 0 && this.values == null)
                    return;

                this.Values[(int)key] = value;
            }
        }

        public IEnumerator<KeyValuePair<StatusType, int>> GetEnumerator()
        {
            if (this.values == null)
                yield break;

            for (int i = 0; i < values.Length; i++)
            {
                // Zero entries are skipped, so a type that is set back to 0 disappears from
                // enumeration.
                if (values[i] != 0)
                    yield return new KeyValuePair<StatusType, int>((StatusType)i, values[i]);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (this.values == null)
                yield break;

            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != 0)
                    yield return new KeyValuePair<StatusType, int>((StatusType)i, values[i]);
            }
        }
    }
}
