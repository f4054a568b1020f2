/*
 * Owns the list of units in one battle. It builds units from a shell or an existing ghost and
 * places each on the nearest free land cell. It looks units up by cell, charges action points,
 * predicts turn order and snaps units back onto their grid positions. Create initializes each unit
 * with this manager's battle before adding it to Units, so later lookups only see initialized
 * units.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public class UnitManager
    {
        public UnitManager(Battle battle)
        {
            Battle = battle;
            Units = new List<Unit>();
        }

        Battle Battle { get; set; }
        public List<Unit> Units { get; private set; }

        /// <summary>
        /// A friendly guest gets the party's initial status at the given level. An enemy gets the
        /// default job, the level and the shell's chosen equipment, assigned slot by slot in list
        /// order. Other party types keep the ghost as newly built.
        /// </summary>
        public Unit CreateGuest(PartyType party, int x, int y, Shell shell, int level)
        {
            var ghost = new Ghost(shell);
            if (party == PartyType.Friend)
            {
                ghost.SetInitialStatusAtParty(level, shell.DefaultJob);
            }
            else if (party == PartyType.Enemy)
            {
                ghost.Job = shell.DefaultJob;
                ghost.Level = level;
                var articles = shell.ChoiceEquipmentsAtEnemy();
                for (int i = 0; i < articles.Count; i++)
                {
                    ghost.EquipArticles[i] = articles[i];
                }
            }

            return Create(party, x, y, ghost);
        }
        /// <summary>
        /// Uses the nearest free land cell to (x, y). If none is free, it uses (x, y) itself even
        /// though that cell may be occupied. Only friendly units start as controllable.
        /// </summary>
        public Unit Create(PartyType party, int x, int y, Ghost ghost)
        {
            Point2 resultPosition;
            TryFindNearestEmptyCell(out resultPosition, x, y);

            var unit = ghost.Shell.InstantiateUnit(null);
            unit.transform.position = StageUtil.GetUnitFootPosition(resultPosition.x, resultPosition.y);
            unit.position = resultPosition;
            unit.Initialzie(Battle, ghost, party);
            unit.UnderControll = party == PartyType.Friend;
            Units.Add(unit);

            return unit;
        }

        /// <summary>
        /// Returns the first unit on the cell, or null if the cell is empty.
        /// </summary>
        public Unit Find(int x, int y)
        {
            foreach (var unit in Units)
            {
                if (unit.position.x == x && unit.position.y == y)
                {
                    return unit;
                }
            }
            return null;
        }
        public List<Unit> FindUnits(HashSet<Point2> area)
        {
            var result = new List<Unit>();
            foreach (var unit in Units)
            {
                if (area.Contains(unit.position))
                {
                    result.Add(unit);
                }
            }
            return result;
        }

        /// <summary>
        /// ステータスのAgl値に依存して
        /// ActionPointをtだけ加算する
        /// 通常t=1.0fを使用する
        /// </summary>
        public void ChargeActionPoint(float t)
        {
            // Each unit's gain is t times its final 敏捷 stat. For example, t 0.1 with agility 12
            // adds 1.2.
            foreach (var unit in Units)
            {
                unit.ActionPoint += t * unit.ComputeStatus().FinalStatus[StatusType.敏捷];
            }
        }

        /// <summary>
        /// Predicts the next count turns on copies of the action points, so the units are not
        /// changed. While the highest copy (ties broken by higher agility) is at least 1, that unit
        /// acts. After the first miss it switches for good to picking the unit that needs the least
        /// time to reach 1, measured as (1-ap)/agility. Every pick spends 1. First throws if Units
        /// is empty.
        /// </summary>
        public Unit[] CreateTurnQueue(int count)
        {
            var result = new Unit[count];
            var actionPoints = new Dictionary<Unit, float>(Units.Count);
            var agilities = new Dictionary<Unit, float>(Units.Count);
            foreach (var unit in Units)
            {
                actionPoints.Add(unit, unit.ActionPoint);
                agilities.Add(unit, unit.ComputeStatus().FinalStatus[StatusType.敏捷]);
            }
            var simulated = false;
            for (var index = 0; index < count; index++)
            {
                Unit unit = null;
                if (!simulated)
                {
                    var highest = (from a in actionPoints
                                   orderby a.Value descending, agilities[a.Key] descending
                                   select a).First();
                    if (highest.Value >= 1.0f)
                    {
                        unit = highest.Key;
                    }
                    else
                    {
                        simulated = true;
                    }
                }
                if (simulated)
                {
                    // Example: A at 0.5 with agility 10 needs 0.05 and B at 0.8 with agility 2
                    // needs 0.1, so A goes first. A drops to -0.5, which needs 0.15, so B goes
                    // next.
                    unit = Units.MinBy(a => (1.0f - actionPoints[a]) / agilities[a]);
                }
                result[index] = unit;
                actionPoints[unit]--;
            }

            return result;
        }

        /// <summary>
        /// Snaps every unit at once to its cell's foot position and resets its sprite.
        /// </summary>
        void NormalizeUnits()
        {
            foreach (var unit in Units)
            {
                var pos = StageUtil.GetUnitFootPosition(unit.position.x, unit.position.y);
                unit.transform.position = pos;
                unit.NormalizeSprite();
            }
        }

        /// <summary>
        /// DOTWEENとSPRITESTUDIOの相性が悪くてバグるので代替品
        /// </summary>
        public IEnumerator NormalizeUnitsCoroutine()
        {
            // Waits one frame before measuring each unit's distance from its cell's foot position.
            // Units.Max throws if there are no units.
            yield return null;
            var maxDistance = Units.Max(a => Vector3.Distance(StageUtil.GetUnitFootPosition(a.position.x, a.position.y), a.transform.position));
            // If any unit is 0.5 or more away, all units are animated back. Units farther than 0.5
            // hop on a curve peaking 3 units above the midpoint, and the rest slide by tween, both
            // over 0.5 s. The coroutine then waits that long. Otherwise everything snaps
            // instantly.
            if (maxDistance >= 0.5f)
            {
                foreach (var unit in Units)
                {
                    unit.NormalizeSprite();
                }
                foreach (var unit in Units)
                {
                    var goal = StageUtil.GetUnitFootPosition(unit.position.x, unit.position.y);
                    var distance = Vector3.Distance(goal, unit.transform.position);
                    if (distance > 0.5f)
                    {
                        //tweenのピッタリ従うバグが解消されないので、ヤサシサで誤魔化すべし
                        const float height = 3;
                        var halfPos = Vector3.Lerp(goal, unit.transform.position, 0.5f);
                        halfPos.y += height;
                        var pos = CubicFunction3.Process3Points(0, unit.transform.position, 0.25f, halfPos, 0.5f, goal);
                        pos.MoveTo(unit.transform, 0.5f);
                    }
                    else
                    {
                        Tween.Move(unit.gameObject, 0.5f).To(goal);
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                NormalizeUnits();
            }
        }

        /// <summary>
        /// Candidates are cells whose move type has all the Land bits, minus every occupied
        /// position. The nearest candidate by Manhattan distance wins: asking for occupied (2,3)
        /// next to a free (2,4) returns (2,4). Ties are broken by set enumeration order. With no
        /// candidates it returns false and the requested point.
        /// </summary>
        bool TryFindNearestEmptyCell(out Point2 result, int x, int y)
        {
            var candidates = new HashSet<Point2>();
            for (var ix = 0; ix < Battle.BattleField.Width; ix++)
            {
                for (var iy = 0; iy < Battle.BattleField.Height; iy++)
                {
                    if ((Battle.BattleField.Cells[ix, iy].MoveType & CellTypes.Land) == CellTypes.Land)
                    {
                        candidates.Add(new Point2(ix, iy));
                    }
                }
            }
            foreach (var exist in Units)
            {
                candidates.Remove(exist.position);
            }
            if (candidates.Count == 0)
            {
                result = new Point2(x, y);
                return false;
            }
            result = candidates.OrderBy(a => Mathf.Abs(a.x - x) + Mathf.Abs(a.y - y)).First();
            return true;
        }
    }
}
