/*
 * Base for battle scripts that react when the unit with the configured shell is dying. Subclasses
 * supply OnDefeated, which runs to completion before Finished is set.
 */
using Task = System.Collections.IEnumerator;
using TORVAVIA.Battles;
using UnityEngine;


namespace TORVAVIA
{
    public abstract class DefeatEvent : BattleCycleScript
    {
        [SerializeField] ShellType shell;

        protected abstract System.Collections.IEnumerator OnDefeated();

        public override int Order
        {
            get { return 0; }
        }

        protected override System.Collections.IEnumerator ProcessCoroutine()
        {
            var unit = Battle.Instance.FindUnit(this.shell);
            if (unit && unit.Dying)
            {
                yield return OnDefeated();
                Finished = true;
            }
        }
    }
}
