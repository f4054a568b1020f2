/*
 * A unit moving to a cell. The constructor decides flying from the unit's stoppable cell types and
 * builds the Route from the distance map. Execute places the unit on the destination and refreshes
 * zones of control.
 */
using System.Collections.Generic;
using System.Linq;
using TORVAVIA.Battles;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public class MoveAction : Action
    {
        private readonly Battle battle;
        public readonly MoveAbility ability;
        public readonly MoveAction.Route route;
        public readonly bool fly;

        public MoveAction(Unit unit, MoveAbility ability, DistanceMap<Point2> distanceMap, Point2 to)
            : base(unit, ability)
        {
            this.battle = unit.Battle;
            this.ability = ability;

            var type = unit.ComputeStatus().StoppableCellTypes;
            // Any Air bit in the stoppable types makes the unit a flyer.
            fly = ((type & CellTypes.Air) != 0);

            route = new Route(distanceMap, to, fly);
        }

        public void Execute()
        {
            base.BaseExecute();

            // Execute ignores the relay points; they drive only MoveAnimation.
            this.Unit.position = route.to;

            battle.RefreshZoc();
        }

        public class Route
        {
            public readonly List<Point2> relayPoints;
            public readonly Point2 to;

            public Route(DistanceMap<Point2> distanceMap, Point2 to, bool fly)
            {
                // Without a map, relayPoints stays null, and MoveAnimation plays the move as a
                // teleport.
                if(distanceMap == null)
                {
                    relayPoints = null;
                }
                else if(fly)
                {
                    // Among all relay routes to the destination, a flyer takes the one crossing
                    // the fewest Land cells, and a walker takes the one crossing the most.
                    var routes = distanceMap.ComputeAllRelayPointsTo(to);
                    relayPoints = ArrayUtil.MinBy(routes, a => a.Count(cell => Battle.Instance.BattleField.Cells[cell.x, cell.y].MoveType == CellTypes.Land));
                }
                else
                {
                    var routes = distanceMap.ComputeAllRelayPointsTo(to);
                    relayPoints = ArrayUtil.MaxBy(routes, a => a.Count(cell => Battle.Instance.BattleField.Cells[cell.x, cell.y].MoveType == CellTypes.Land));
                }

                this.to = to;
            }
        }
    }
}
