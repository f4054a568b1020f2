/*
 * Base ScriptableObject for battle states. Subclasses supply a name, a type, a label, a harm
 * score, and hooks that receive the affected Unit and an args dictionary. StateStatus is the
 * per-target record that DurableState and Erase read for turn counts and protection flags.
 */
using System;
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA
{
    public abstract class State : ScriptableObject
    {
        public abstract string DisplayName { get; }
        public abstract StateTypes Type { get; }

        /// <summary>
        /// Buff, and any type not listed including the default, counts as not harmful. Chicken,
        /// Debuff, Dumb, Paralyze, Poison and Death count as harmful.
        /// </summary>
        public bool Harm
        {
            get
            {
                switch (Type)
                {
                    case StateTypes.Buff: return false;
                    case StateTypes.Chicken: return true;
                    case StateTypes.Debuff: return true;
                    case StateTypes.Dumb: return true;
                    case StateTypes.Paralyze: return true;
                    case StateTypes.Poison: return true;
                    case StateTypes.Death: return true;
                    default: return false;
                }
            }
        }

        public abstract void BeforeExecuteDamage(Unit target, Dictionary<string, object> args);
        public abstract void OnCreated(Unit target, Dictionary<string, object> args);
        public abstract string BuildLabel(Dictionary<string, object> args);
        public abstract float GetHarmScore(Unit target, Dictionary<string, object> args);
    }

    /// <summary>
    /// TurnCount is subtracted from DurationTurnCount for labels. Immortal blocks erasure, and
    /// Permanent hides the turn counter.
    /// </summary>
    public class StateStatus
    {
        public int TurnCount { get; set; }
        public bool Immortal { get; set; }
        public bool Permanent { get; set; }
    }
}
