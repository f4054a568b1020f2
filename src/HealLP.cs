/*
 * Heals 1 LP before each damage execution, but only when the target has LP damage and is not of
 * the アンデッド family. The same check makes GetHarmScore return -0.5, otherwise 0.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA
{
    public class HealLP : State
    {
        public override string DisplayName => "蘇生";
        public override StateTypes Type => StateTypes.Buff;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
            if (IsEnable(target)) target.HealLP(1);
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
        }

        public override float GetHarmScore(Unit target, Dictionary<string, object> args)
        {
            if (IsEnable(target))
            {
                return -0.5f;
            }

            return 0;
        }

        public override string BuildLabel(Dictionary<string, object> args)
        {
            return DisplayName;
        }

        private static bool IsEnable(Unit target)
        {
            // With no LP damage there is nothing to heal.
            if (target.LPDamageCount == 0) return false;

            var status = target.ComputeStatus();
            // Families is a flag set, so any アンデッド bit disables the heal even among other
            // families.
            if ((status.Families & FamilyTypes.アンデッド) != 0) return false;

            return true;
        }
    }
}
