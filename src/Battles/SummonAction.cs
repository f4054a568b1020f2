/*
 * Places summoned guest units. The constructor records the ability's shell type and the target
 * cells, and Execute creates a guest on each launchable cell in positions and logs it.
 */
using System.Collections.Generic;
using TORVAVIA.Battles;

namespace TORVAVIA.Battles
{
    public class SummonAction : Action
    {
        public readonly Point2 position;
        public readonly HashSet<Point2> positions;
        private readonly ShellType shell;

        public SummonAction(Unit unit, SummonAbility ability, Point2 position, HashSet<Point2> positions)
            : base(unit, ability)
        {
            this.position = position;
            this.positions = positions;

            shell = ability.Shell;
        }

        public void Execute()
        {
            base.BaseExecute();

            foreach(var p in positions)
            {
                // Cells that are not launchable are skipped with no log line, so fewer guests than
                // positions can appear.
                if(this.Unit.Battle.IsUnitLaunchableCell(p.x, p.y))
                {
                    var guest = this.Unit.Battle.CreateGuestUnit(this.Unit.Party, p.x, p.y, ShellTypeExpand.Load(shell), this.Unit.Ghost.Level, this.Unit.Angle);
                    // Guests take the summoner's party, level, angle and rank, are set as not
                    // under control, and record the summoner as Owner.
                    guest.Rank = this.Unit.Rank;
                    guest.UnderControll = false;
                    guest.Owner = this.Unit;

                    this.Unit.Battle.Log.AppendLine(Localization.Get(this.Unit.Ghost.Name) + "は" + Localization.Get(guest.Ghost.Name) + "を呼び出した");
                }
            }
        }
    }
}
