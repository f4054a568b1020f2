/*
 * Base for a unit's action turn: three protected flags and the unit feed a Finished check that
 * derived turns read to decide when the turn ends.
 */
using UnityEngine;

namespace TORVAVIA.Battles
{
    public abstract class ActionTurn : Turn
    {
        protected bool moved;
        protected bool usedMajorActionAbility;
        protected bool usedWaitAbility;

        protected System.Action<Unit> OnFinishedCallback { get; set; }
        protected Unit Unit { get; set; }

        /// <summary>
        /// True when the unit is missing, has both moved and used a major ability, has waited, or
        /// is dying.
        /// </summary>
        protected bool Finished
        {
            get
            {
                if (!this.Unit) return true;

                if (moved && usedMajorActionAbility) return true;
                if (usedWaitAbility) return true;
                if (this.Unit.Dying) return true;

                return false;
            }
        }
    }
}
