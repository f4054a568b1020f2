using System.Collections;
using System.Linq;
using UnityEngine;


namespace TORVAVIA.Battles
{
    public class CheckBossExist : BattleCycleScript
    {
        [SerializeField] ShellType[] bosses;

        protected override IEnumerator ProcessCoroutine()
        {
            // If no enemy with a listed shell type is still on the field, the battle is won.
            bool anyBossExists = Battle.Instance.AllUnits
                .Where(a => a.Party == PartyType.Enemy)
                .Select(a => a.Ghost.Shell.ShellType)
                .Any(a => bosses.Contains(a));

            if (!anyBossExists)
            {
                Battle.Instance.Finish(true);
                while (true) yield return null;
            }
        }

        public override int Order
        {
            get
            {
                return 1;
            }
        }
    }
}
