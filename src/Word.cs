/*
 * Constant item names and a battle-purpose key. ToText turns an element flag set into the
 * concatenated localized names of each matching ElementTypes member.
 */
using System;
using System.Text;
using TORVAVIA.Battles;

namespace TORVAVIA
{
    public static class Word
    {
        public const string AncientScroll1 = "古代魔法書";
        public const string AncientScroll2 = "古代魔法書2";
        public const string AncientScroll3 = "古代魔法書3";
        public const string AncientScroll4 = "古代魔法書4";
        public const string BloodSword = "ブラッドソード";
        public const string MagusGlove = "魔人手袋";
        public const string ヤールングレイプル = "ヤールングレイプル";
        public const string サジタリウス弓 = "サジタリウス弓";
        public const string 竜の血 = "竜の血";
        public const string ドラゴンメイル = "ドラゴンメイル";
        public const string 薬草 = "薬草";


        public const string KillThemAll = "Battle.Purpose.KillThemAll";


        public static string ToText(this ElementTypes src)
        {
            var sb = new StringBuilder();
            // A member matches when it shares any bit with src, so a zero-valued member never
            // matches. Matching names are appended in enum order with no separator, for example
            // two set flags give their two localized names back to back.
            foreach (ElementTypes value in Enum.GetValues(typeof(ElementTypes)))
            {
                if ((value & src) != 0) sb.Append(Localization.Get("Element." + value));
            }

            return sb.ToString();
        }
    }
}
