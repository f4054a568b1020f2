/*
 * Keeps a list of rects and merges each appended rect into it. A rect already covered by a stored
 * one is dropped. Otherwise, stored rects it covers are removed. It then absorbs any stored rect
 * that has exactly the same span on one axis and overlaps or touches it on the other. This repeats
 * until a full pass merges nothing, and then the grown rect is stored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// 矩形を結合するのだ
    /// </summary>
    public class CombineRect
    {
        private List<Rect> rects = new List<Rect>();

        public List<Rect> Rects
        {
            get { return rects; }
        }

        public void Append(Rect rect)
        {
            // 含まれている場合は無視するのだ
            if (rects.Any(a => Contains(a, rect))) return;

            // The pass is rerun because a rect that grew can now cover, or line up with, stored
            // rects that were already checked and skipped.
            while (true)
            {
                // rectに含まれている矩形は取り除く
                rects.RemoveAll(a => Contains(rect, a));

                // rectを結合する
                bool combined = false;
                int i = 0;
                while (i < rects.Count)
                {
                    Rect result;
                    // TryCombine only merges when its first argument starts lower on the free
                    // axis, so both argument orders are tried.
                    if (TryCombine(rects[i], rect, out result))
                    {
                        rect = result;
                        rects.RemoveAt(i);
                        combined = true;
                    }
                    else if (TryCombine(rect, rects[i], out result))
                    {
                        rect = result;
                        rects.RemoveAt(i);
                        combined = true;
                    }
                    else
                    {
                        i++;
                    }
                }
                if (!combined) break;
            }
            rects.Add(rect);
        }

        private static bool Contains(Rect a, Rect b)
        {
            // b counts as inside a when both its min and max corners pass Rect.Contains with
            // allowInverse set, so rects with negative size are tested too.
            return a.Contains(new Vector2(b.xMin, b.yMin), true)
                && a.Contains(new Vector2(b.xMax, b.yMax), true);
        }

        private static bool TryCombine(Rect a, Rect b, out Rect result)
        {
            // どっちかがどっちかの一部を含んでいたら結合する
            if (a.yMin == b.yMin && a.yMax == b.yMax)
            {
                // Same vertical span, and b starts inside a and ends at or past a's right edge: x
                // 0..2 with x 1..4 gives 0..4, and touching spans 0..2 with 2..3 give 0..3.
                if (a.xMin <= b.xMin && b.xMin <= a.xMax && a.xMax <= b.xMax)
                {
                    result = Rect.MinMaxRect(a.xMin, a.yMin, b.xMax, b.yMax);
                    return true;
                }
            }

            if (a.xMin == b.xMin && a.xMax == b.xMax)
            {
                if (a.yMin <= b.yMin && b.yMin <= a.yMax && a.yMax <= b.yMax)
                {
                    // The x spans are equal here, so a.xMin and b.xMax are simply the shared edges
                    // and only the y range grows.
                    result = Rect.MinMaxRect(a.xMin, a.yMin, b.xMax, b.yMax);
                    return true;
                }
            }

            result = Rect.zero;
            return false;
        }
    }
}
