/*
 * Plays a MoveAction on screen as a coroutine run by TaskManager. ProcessCoroutine starts the move
 * motion and shows a cast window when the ability has a cast name. It then either teleports (no
 * relay points) or appends the destination to the relay points, splits the path with SplitMotion
 * and plays the motions one after another. It finishes with the stand motion and the callback.
 * Each Motion precomputes a cubic curve and a duration from the foot positions of its two cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public static class MoveAnimation
    {
        public static void Play(System.Action callback, MoveAction action)
        {
            TaskManager.Instance.StartCoroutine(ProcessCoroutine(callback, action));
        }

        private static List<MoveAnimation.MotionBase> SplitMotion(Unit unit, bool fly, List<Point2> route)
        {
            var motions = new List<MoveAnimation.MotionBase>();

            // Flyers move in straight segments that change only at turning points.
            if(fly)
            {
                // 1直線の中の折り返し点はスキップ
                var filteredRoute = new List<Point2>(route);
                // This drops the middle point of any three whose foot positions are collinear
                // (cross product zero). Because i does not advance after a removal, a straight run
                // of any length collapses to its two ends; five cells in one row become one
                // segment.
                for(int i = 0; i < filteredRoute.Count - 2;)
                {
                    var a = StageUtil.GetUnitFootPosition(filteredRoute[i].x, filteredRoute[i].y);
                    var ab = StageUtil.GetUnitFootPosition(filteredRoute[i + 1].x, filteredRoute[i + 1].y);
                    var bc = StageUtil.GetUnitFootPosition(filteredRoute[i + 2].x, filteredRoute[i + 2].y);
                    var c = Vector3.Cross(ab - a, bc - ab);
                    if(c.sqrMagnitude == 0)
                    {
                        filteredRoute.RemoveAt(i + 1);
                    }
                    else
                    {
                        ++i;
                    }
                }

                // Each remaining pair becomes a straight, non-hopping motion (flyable = true).
                for(int i = 0; i < filteredRoute.Count - 1; i++)
                {
                    var fromCell = filteredRoute[i];
                    var toCell = filteredRoute[i + 1];
                    motions.Add(new MoveAnimation.Motion(fromCell, toCell, true));
                }
            }
            else
            {
                for(int i = 0; i < route.Count - 1;)
                {
                    var fromCell = route[i];

                    // For walkers, the target is the next route point whose cell has the Land bit,
                    // so cells without it are crossed in one motion. If no such point exists, the
                    // target is the last point.
                    var toIndex = route.Count - 1;
                    for(int j = i + 1; j < route.Count; j++)
                    {
                        var c = route[j];
                        var cell = unit.Battle.BattleField.Cells[c.x, c.y];
                        if((cell.MoveType & CellTypes.Land) != 0)
                        {
                            toIndex = j;
                            break;
                        }
                    }

                    var toCell = route[toIndex];
                    // Height counted in half-steps: y*2, plus one for HalfUp. For example, y = 3
                    // with HalfUp gives 7.
                    var u = (fromCell.y * 2 + (Battle.Instance.BattleField.Cells[fromCell.x, fromCell.y].HalfUp ? 1 : 0));
                    var v = (toCell.y * 2 + (Battle.Instance.BattleField.Cells[toCell.x, toCell.y].HalfUp ? 1 : 0));
                    bool slide;

                    // If the next point is a level neighbour in another column, the target extends
                    // along following points while the foot height matches the start and the cells
                    // keep Land, so a flat run is one slide. A neighbour exactly one half-step
                    // apart slides to that cell only.
                    if((toIndex == i + 1) && (u == v) && (fromCell.x != toCell.x))
                    {
                        // 横に隣り合いながら、地面が続いている場合は同じ段差の間長めに動かす
                        slide = true;
                        for(int j = i + 1; j < route.Count; j++)
                        {
                            var p1 = StageUtil.GetUnitFootPosition(route[j].x, route[j].y);
                            var p0 = StageUtil.GetUnitFootPosition(fromCell.x, fromCell.y);
                            if(p1.y != p0.y)
                            {
                                break;
                            }

                            var cell = unit.Battle.BattleField.Cells[route[j].x, route[j].y];
                            if((cell.MoveType & CellTypes.Land) == 0)
                            {
                                break;
                            }

                            toIndex = j;
                        }

                        toCell = route[toIndex];
                    }
                    else if((toIndex == i + 1) && (Mathf.Abs(u - v) <= 1) && (fromCell.x != toCell.x))
                    {
                        // 横に隣り合っている場合は震わせない
                        slide = true;
                    }
                    else
                    {
                        // Everything else hops: cells passed over, larger height changes, or the
                        // same column.
                        slide = false;
                    }

                    motions.Add(new MoveAnimation.Motion(fromCell, toCell, slide));

                    // Jumping i to the target makes the next motion start where this one ended;
                    // the loop ends once the last point is reached.
                    i = toIndex;
                }
            }

            return motions;
        }

        public static IEnumerator ProcessCoroutine(System.Action callback, MoveAction action)
        {
            action.Unit.PlayMoveMotion();

            var castName = action.ability.CastName;
            if(string.IsNullOrEmpty(castName) == false)
            {
                BattleResource.Instance.CreateAbilityCastWindow(castName);
            }

            if(action.route.relayPoints == null)
            {
                var motions = new List<MoveAnimation.MotionBase>();
                motions.Add(new MoveAnimation.Teleport(action.route.to));

                foreach(var motion in motions)
                {
                    yield return motion.Play(action.Unit);
                }
            }
            else
            {
                // Copying the list means adding the destination leaves the route's own list
                // unchanged.
                var route = new List<Point2>(action.route.relayPoints);
                route.Add(action.route.to);

                var motions = SplitMotion(action.Unit, action.fly, route);

                foreach(var motion in motions)
                {
                    yield return motion.Play(action.Unit);
                }
            }

            action.Unit.PlayStandMotion();

            if(callback != null)
            {
                callback();
            }
        }

        private abstract class MotionBase
        {
            public abstract IEnumerator Play(Unit unit);
        }

        private class Teleport : MotionBase
        {
            private Vector3 toPosition;

            public Teleport(Point2 toCell)
            {
                toPosition = StageUtil.GetUnitFootPosition(toCell.x, toCell.y);
            }

            public override IEnumerator Play(Unit unit)
            {
                // Waits one frame before jumping to the destination.
                yield return null;

                unit.transform.position = toPosition;
            }
        }

        private class Motion : MotionBase
        {
            private readonly Vector3 toPosition;
            private readonly CubicFunction3 animator;
            private readonly float duration;

            public Motion(Point2 startCell, Point2 goalCell, bool flyable)
            {
                var fromPosition = StageUtil.GetUnitFootPosition(startCell.x, startCell.y);
                this.toPosition = StageUtil.GetUnitFootPosition(goalCell.x, goalCell.y);

                // Distance measured in units of 1.5; a distance of 3 gives l = 2.
                var l = Vector3.Distance(toPosition, fromPosition) / 1.5f;

                // Sliding takes 0.1 s per l, so l = 2 gives 0.2 s. A straight rise multiplies that
                // by 1.5 (0.3 s), a diagonal by 1.25, and level moves or straight drops stay as
                // they are.
                if(flyable)
                {
                    this.duration = 0.1f * l;

                    if(toPosition.x == fromPosition.x)
                    {
                        // 上昇
                        if(toPosition.y > fromPosition.y)
                        {
                            this.duration *= 1.5f;
                        }
                    }
                    else if(toPosition.y != fromPosition.y)
                    {
                        // 斜め
                        this.duration *= 1.25f;
                    }

                    this.animator = CubicFunction3.Process2Points(0, fromPosition, this.duration, toPosition);
                }
                else
                {
                    // A straight drop takes 0.15 s per l.
                    if(toPosition.y < fromPosition.y && toPosition.x == fromPosition.x)
                    {
                        // 下
                        this.duration = 0.15f * l;
                        this.animator = CubicFunction3.Process2PointsAndVelocity(0, fromPosition, this.duration, toPosition, 0, Vector3.zero);
                    }
                    else if(toPosition.y > fromPosition.y && toPosition.x == fromPosition.x)
                    {
                        // 上
                        this.duration = 0.15f * ((Mathf.Abs(toPosition.y - fromPosition.y) / 1.5f) + 1f);

                        // The rise duration depends only on the height gained plus one step; a
                        // rise of 1.5 gives 0.3 s. The midpoint is lifted 0.375 above the higher
                        // end at half time.
                        var mid = Vector3.Lerp(fromPosition, toPosition, 0.5f);
                        mid.y = Mathf.Max(fromPosition.y, toPosition.y) + 0.375f;
                        this.animator = CubicFunction3.Process3Points(0, fromPosition, this.duration, toPosition, this.duration / 2, mid);
                    }
                    else
                    {
                        // それ以外
                        this.duration = 0.15f * ((Mathf.Abs(fromPosition.y - toPosition.y) / 1.5f) + 1f);

                        // Other hops use the same duration formula but arc 1.2 above the higher
                        // end.
                        var mid = Vector3.Lerp(fromPosition, toPosition, 0.5f);
                        mid.y = Mathf.Max(fromPosition.y, toPosition.y) + 1.2f;
                        this.animator = CubicFunction3.Process3Points(0, fromPosition, this.duration, toPosition, this.duration / 2, mid);
                    }
                }
            }

            public override IEnumerator Play(Unit unit)
            {
                unit.LookAt(this.toPosition);

                // The flag is set by MoveTo's completion callback, and WaitUntil polls it each
                // frame.
                bool finished = false;
                this.animator.MoveTo(unit.transform, this.duration, delegate
                {
                    finished = true;
                });
                yield return new WaitUntil(delegate
                {
                    return finished;
                });

                // Snaps to the exact foot position, whatever the curve's last frame reached.
                unit.transform.position = this.toPosition;
            }
        }
    }
}
