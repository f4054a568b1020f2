/*
 * Extension helpers for element flags and party sides.
 */
namespace TORVAVIA {
    public static class Extend {
        public static bool IsBaseType(this ElementTypes element) {
            // True when the element has either the 物理 or the 魔法 bit set, even alongside other
            // bits.
            var bit = ElementTypes.物理 | ElementTypes.魔法;
            return (element & bit) != 0;
        }

        /// <summary>
        /// グループの対となるグループを返す
        /// </summary>
        public static PartyType GetFoe(this PartyType party) {
            if (party == PartyType.Enemy) {
                return PartyType.Friend;
            } else if (party == PartyType.Friend) {
                return PartyType.Enemy;
            }
            // Any party value other than Enemy or Friend also maps to Enemy.
            return PartyType.Enemy;
        }
    }
}
