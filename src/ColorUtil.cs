/*
 * Helpers that turn hex colour strings into Color, in RRGGBBAA or AARRGGBB order, and take a
 * per-channel maximum.
 */
using UnityEngine;

namespace TORVAVIA
{
    public static class ColorUtil
    {
        // RRGGBB AA
        public static Color ConvertFromString(string rrggbbaa)
        {
            // Any string TryParseHtmlString rejects yields white instead of an error.
            if (ColorUtility.TryParseHtmlString(rrggbbaa, out var color))
            {
                return color;
            }
            else
            {
                return Color.white;
            }
        }

        // AARRGGBB
        public static bool TryParseArgbString(string aarrggbb, out Color color)
        {
            // TryParseHtmlString reads eight digits as RRGGBBAA, so the channels are rotated one
            // step: "#80FF0000" parses as r 0.5, g 1, b 0, a 0 and becomes red at alpha 0.5.
            if (ColorUtility.TryParseHtmlString(aarrggbb, out color))
            {
                var a = color.r;
                color.r = color.g;
                color.g = color.b;
                color.b = color.a;
                color.a = a;
                return true;
            }
            else
            {
                return false;
            }
        }

        // AARRGGBB
        public static Color32 ConvertFromAarrggbb(string src)
        {
            // Eight digits above 7FFFFFFF parse to a negative int, but masking each shifted value
            // with 0xFF still gives the right bytes; with only six digits, alpha comes out 0.
            var value = System.Convert.ToInt32(src.TrimStart('#'), 16);
            var a = (value >> 24) & 0xFF;
            var r = (value >> 16) & 0xFF;
            var g = (value >> 8) & 0xFF;
            var b = value & 0xFF;
            return new Color32((byte)r, (byte)g, (byte)b, (byte)a);
        }

        public static Color Max(Color a, Color b)
        {
            return new Color(Mathf.Max(a.r, b.r), Mathf.Max(a.g, b.g), Mathf.Max(a.b, b.b), Mathf.Max(a.a, b.a));
        }
    }
}
