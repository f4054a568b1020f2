/*
 * Exercises shared helpers through the classes that use them: a shortest-route search on a cell
 * board, a cubic path fitted to points and a start velocity, a timed move tween with easing, and
 * the random draw of an enemy's equipment. Where randomness or frame time matters, the seed is
 * fixed or the engine loop is stepped by set amounts, so each result is repeatable.
 */
using System.Linq;
using TORVAVIA;
using TORVAVIA.Battles;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The grid, graph and easing helpers, through the first commit's classes that use them.
	/// </summary>
	public class HelpersTest : GameTest
	{
		[Fact]
		public void BoardGivesDistancesAndEveryShortestRoute()
		{
			// A side view two cells high: walk along the ground, or climb the near or the middle column.
			var cells = new Cell[3, 2];
			foreach (var x in Enumerable.Range(0, 3))
			{
				cells[x, 0].SetType(CellTypes.Land);
				cells[x, 1].SetType(CellTypes.Land);
			}
			// Each step moves at most one cell up or down. To reach (2,1) from (0,0), two moves go
			// sideways and one goes up, so there are three steps, and the climb can fall in any of
			// the three columns.
			var board = new Board(cells) { StoppableCellTypes = CellTypes.Land, UpRange = 1, DownRange = 1 };
			var map = board.ComputeDistancesFrom(new Point2(0, 0));
			Assert.Equal(3, map.Distances[new Point2(2, 1)]);
			// Each route begins at the pivot and holds three points, and there is one route for
			// each column where the climb can happen.
			var routes = map.ComputeAllRelayPointsTo(new Point2(2, 1)).ToList();
			Assert.Equal(3, routes.Count);
			Assert.All(routes, a => Assert.Equal(new[] { map.Pivot }, a.Take(1)));
			Assert.All(routes, a => Assert.Equal(3, a.Count));

			// Disabling both cells of the middle column cuts the board in two, so the far column
			// gets no distance entry at all.
			board.Disable(1, 0);
			board.Disable(1, 1);
			Assert.False(board.ComputeDistancesFrom(new Point2(0, 0)).Distances.ContainsKey(new Point2(2, 0)));
		}

		[Fact]
		public void CubicPathGoesThroughItsPointsAtItsVelocity()
		{
			var p = new Vector3(0, 0, 0);
			var q = new Vector3(2, 3, 1);
			var r = new Vector3(4, 0, 2);
			var v = new Vector3(1, 5, 0);
			// Each time is paired with its point, then the time and vector of the velocity follow;
			// the checks allow 1e-4 because the fit is done in floats.
			var path = CubicFunction3.Process3PointsAndVelocity(0, p, 1, q, 2, r, 0, v);
			Assert.True((path.Evaluate(1) - q).magnitude < 1e-4f);
			Assert.True((path.Evaluate(2) - r).magnitude < 1e-4f);
			Assert.True((path.Velocity(0) - v).magnitude < 1e-4f);
		}

		[Fact]
		public void TweenMoveReachesItsTargetThenCallsBack()
		{
			var go = new GameObject("Moved");
			var finished = false;
			Tween.Move(go, 0.5f).To(new Vector3(3, 0, 0)).Function(EasingUtil.easeOutCubic).OnFinished(() => finished = true);
			EngineLoop.RunSeconds(0.25f);
			// An ease-out curve moves faster at the start, so halfway through the time x has
			// already passed 1.5, the linear halfway point, but is still short of the target.
			Assert.InRange(go.transform.position.x, 1.5f, 2.99f);
			Assert.False(finished);
			EngineLoop.RunSeconds(0.5f);
			Assert.Equal(new Vector3(3, 0, 0), go.transform.position);
			Assert.True(finished);
			// One more step lets the finished tween's removal take effect before the component is
			// looked up.
			EngineLoop.Step();
			Assert.False(go.GetComponent<Tween>());
		}

		[Fact]
		public void EnemyGearTakesTheSureArticleThenDrawsTheRestWithoutRepeats()
		{
			// Seeding Unity's generator makes the twenty draws the same on every run.
			Random.InitState(1);
			var drawn = Enumerable.Range(0, 20).Select(a => ShellType.アーチャーE2.Load().ChoiceEquipmentsAtEnemy().Select(b => b.name).ToList()).ToList();
			Assert.All(drawn, a => Assert.Equal(2, a.Count));
			Assert.All(drawn, a => Assert.Equal("狩人の弓", a[0]));
			// Over all twenty draws, the second slot must cover both of the other articles and
			// nothing else.
			Assert.Equal(new[] { "マント", "革手袋" }, drawn.Select(a => a[1]).Distinct().OrderBy(a => a));
		}
	}
}
