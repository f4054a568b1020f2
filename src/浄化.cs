/*
 * On creation, forces destruction of a target that is Dying and of the アンデッド family. Any other
 * target is left unaffected. GetHarmScore uses the same check, returning 1 when it holds and 0
 * otherwise.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;
using UnityEngine;


namespace TORVAVIA
{
    public class 浄化 : State
    {
        public override string DisplayName => "浄化";
        public override StateTypes Type => StateTypes.Debuff;

        public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args)
        {
        }

        public override void OnCreated(Unit target, Dictionary<string, object> args)
        {
            if (IsEnable(target))
            {
                target.ForceShouldDestroy();
            }
        }

        public override float GetHarmScore(Unit target, Dictionary<string, object> args)
        {
            if (IsEnable(target))
            {
                return 1;
            }

            return 0;
        }

        public override string BuildLabel(Dictionary<string, object> args)
        {
            return DisplayName;
        }

        private static bool IsEnable(Unit target)
        {
            // Both conditions are required: a living アンデッド target or a dying target of another
            // family is not affected.
            if (target.Dying)
            {
                var status = target.ComputeStatus();
                if ((status.Families & FamilyTypes.アンデッド) != 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
