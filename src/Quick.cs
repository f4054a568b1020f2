/*
 * On creation, guarantees the target at least one action point and sets its Quick flag. The state
 * scores no harm, and its label is its display name.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA
{
    public class Quick : State
    {
        public override string DisplayName => "クイック";
        public override StateTypes Type => StateTypes.Buff;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
            // Only counts below 1 are raised; higher action points are left as they are.
            if (target.ActionPoint < 1) target.ActionPoint = 1;
            target.Quick = true;
        }

        public override float GetHarmScore(Unit target, Dictionary<string, object> args)
        {
            return 0f;
        }

        public override string BuildLabel(Dictionary<string, object> args)
        {
            return DisplayName;
        }
    }
}
