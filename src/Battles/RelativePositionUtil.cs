/*
 * Classifies a target's height relative to an attack cell as one of four RelativePosition values.
 * all lists those four so that CreateCache can score each one.
 */
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public static class RelativePositionUtil
    {
        public static readonly RelativePosition[] all = new RelativePosition[]
        {
            RelativePosition.HigherToLower,
            RelativePosition.LowerToHigher,
            RelativePosition.VeryLowerToHigher,
            RelativePosition.SameHeight,
        };

        public static RelativePosition GetRelativePosition(Point2 attacker, Unit attackee)
        {
            var field = attackee.Battle.BattleField;

            // 攻撃地点のレリーフを反映した段
            var h0 = attacker.y * 2 + (field.Cells[attacker.x, attacker.y].HalfUp ? 1 : 0);
            var h1 = attackee.position.y * 2 + (field.Cells[attackee.position.x, attackee.position.y].HalfUp ? 1 : 0);

            // Difference in half-steps: 2 or more is VeryLowerToHigher, 1 is LowerToHigher, any
            // negative value is HigherToLower. Example: attacker y = 2 flat (4) against target y =
            // 3 with HalfUp (7) gives h = 3.
            var h = h1 - h0;
            if(h > 1)
            {
                return RelativePosition.VeryLowerToHigher;
            }
            if(h > 0)
            {
                return RelativePosition.LowerToHigher;
            }
            if(h < 0)
            {
                return RelativePosition.HigherToLower;
            }

            return RelativePosition.SameHeight;
        }
    }
}
