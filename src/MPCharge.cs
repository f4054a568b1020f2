/*
 * Adds the integer args entry "value" to the target's MPCount on creation, capped at the final MP
 * status. GetHarmScore scores only the MP that can actually be restored, per 100, as a negative
 * number. The label reads "MP+" followed by the value.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA
{
    public class MPCharge : State
    {
        public override string DisplayName => "MP回復";
        public override StateTypes Type => StateTypes.Buff;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
            var value = GetValue(args);
            target.MPCount += value;

            var mp = target.ComputeStatus().FinalStatus[StatusType.MP];
            // The cap is applied after adding, so overflow beyond the maximum is discarded.
            if (target.MPCount > mp) target.MPCount = mp;
        }

        public override float GetHarmScore(Unit target, Dictionary<string, object> args)
        {
            var max = target.ComputeStatus().FinalStatus[StatusType.MP];
            var diff = max - target.MPCount;
            // Example: max 50, MPCount 30 and value 40 give charge 20, so the score is -0.2.
            var charge = Mathf.Min(diff, GetValue(args));
            return -(charge / 100f);
        }

        public override string BuildLabel(Dictionary<string, object> args)
        {
            return "MP+" + GetValue(args);
        }

        private int GetValue(Dictionary<string, object> args)
        {
            return args.GetValue<int>("value");
        }
    }
}
