/*
 * Stores a width-by-height grid of booleans in one BitArray that is created on first write,
 * indexed column by column as x * height + y. Set and UnionWith create the array, while Get,
 * Enables and ExceptWith treat a board never written to as all false. Board-to-board union and
 * difference work bit by bit, so both boards need the same cell count.
 */
using System.Collections;
using System.Collections.Generic;

namespace TORVAVIA
{
    public class BoolBoard
    {
        private BitArray bitArray;
        private readonly int width;
        private readonly int height;

        public BoolBoard(int width, int height)
        {
            this.height = height;
            this.width = width;
        }

        private BitArray BitArray
        {
            get { return bitArray ?? (bitArray = new BitArray(height * width)); }
        }

        public void UnionWith(BoolBoard src)
        {
            if (src.bitArray == null) return;
            BitArray.Or(src.bitArray);
        }

        public void UnionWith(IEnumerable<Point2> values)
        {
            foreach (var pos in values)
            {
                Set(pos.x, pos.y, true);
            }
        }

        public void ExceptWith(BoolBoard src)
        {
            if (bitArray == null) return;
            if (src.bitArray == null) return;
            // Or followed by Xor with the same bits clears every bit set in src and keeps the
            // rest: a bit 1 in both ends as 1 ^ 1 = 0, and a bit 1 only here stays 1.
            BitArray.Or(src.BitArray);
            BitArray.Xor(src.bitArray);
        }

        public void Set(int x, int y, bool value)
        {
            // With height 3, cell (2, 1) maps to index 2 * 3 + 1 = 7.
            BitArray.Set(x * height + y, value);
        }

        public bool Get(int x, int y)
        {
            if (bitArray == null) return false;
            return bitArray.Get(x * height + y);
        }

        public IEnumerable<Point2> Enables()
        {
            if (bitArray == null) yield break;
            for (int i = 0; i < bitArray.Length; i++)
            {
                if (bitArray[i])
                {
                    // This reverses the index from Set: with height 3, index 7 gives x = 7 / 3 = 2
                    // and y = 7 % 3 = 1.
                    int x = i / height;
                    int y = i % height;
                    yield return new Point2(x, y);
                }
            }
        }
    }
}
