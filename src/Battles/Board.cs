/*
 * Models the battle grid as a graph for movement routing. Each cell has an entry cost, which is 1
 * by default and null when the cell is disabled. GetNextNodeDistancFrom lists reachable neighbours
 * with their step costs. It uses StoppableCellTypes, UpRange and DownRange to decide whether a
 * unit moves vertically one step at a time or climbs and falls until it can stand.
 * ComputeDistancesFrom hands the board and a distance limit to GraphUtil.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA.Battles
{
	/// <summary>
	/// 戦場を表し、移動ルーティンが利用するAPIを提供する
	/// </summary>
	public class Board : IGraph<Point2>
	{
		readonly Cell[,] cells;

		/// <summary>
		/// Per-cell entry cost with the same dimensions as cells; null marks a cell that can never
		/// be entered.
		/// </summary>
		readonly double?[,] costs;

		public Board(Cell[,] cells)
		{
			this.cells = cells;
			costs = new double?[cells.GetLength(0), cells.GetLength(1)];
			for(int x = 0; x < costs.GetLength(0); x++)
			{
				for(int y = 0; y < costs.GetLength(1); y++)
				{
					costs[x, y] = 1;
				}
			}
		}

		/// <summary>
		/// Optional extra cost added per step direction, for example to make Up steps more
		/// expensive.
		/// </summary>
		public Dictionary<Point2, double> DirectionCostMap { get; set; }


		/// <summary>
		/// A cell is one a unit can stop on when its MoveType shares a flag with this value;
		/// including Air switches vertical movement to single steps.
		/// </summary>
		public CellTypes StoppableCellTypes { get; set; }

		public int UpRange { get; set; }
		public int DownRange { get; set; }

		static readonly Point2[] AlwaysEnableDirections = new[]
		{
			Point2.Right,
			Point2.Left,
		};

		public void SetCost(int i, int j, int cost)
		{
			costs[i, j] = cost;
		}

		public void Disable(int i, int j)
		{
			costs[i, j] = null;
		}

		public bool Contains(int i, int j)
		{
			return
			0 <= i &&
			0 <= j &&
			i < Width &&
			j < Height;
		}

		bool IsStoppableCell(int i, int j)
		{
			if(!Contains(i, j)) return false;
			if(costs[i, j] == null) return false;
			if((cells[i, j].MoveType & StoppableCellTypes) == 0) return false;
			return true;
		}

		/// <summary>
		/// 指定タイルから遷移できるタイルを返す。
		/// </summary>
		public IEnumerable<KeyValuePair<Point2, double>> GetNextNodeDistancFrom(Point2 node)
		{
			if(!Contains(node.x, node.y))
			{
				yield break;
			}

			// 水平移動
			foreach(var direction in AlwaysEnableDirections)
			{
				var next = direction + node;
				if(Contains(next.x, next.y))
				{
					if(costs[next.x, next.y] != null)
					{
						// Left and right are offered whenever the neighbour exists and is enabled,
						// whether or not the unit could stop there.
						var cost = GetCost(node, direction);
						yield return new KeyValuePair<Point2, double>(next, cost);
					}
				}
			}

			// 上方向移動
			if((StoppableCellTypes & CellTypes.Air) != 0)
			{
				// 空移動ができる場合は、直進方向のコストだけを計算する
				var next = Point2.Up + node;
				if(Contains(next.x, next.y))
				{
					if(costs[next.x, next.y] != null)
					{
						var cost = GetCost(node, Point2.Up);
						yield return new KeyValuePair<Point2, double>(next, cost);
					}
				}
			}
			else
			{
				// Climbing starts only from a cell the unit can stand on. It continues upward,
				// yielding every cell passed, until it reaches a stoppable cell, the board ends, a
				// disabled cell blocks, or the running cost exceeds UpRange. With all costs at 1
				// and UpRange 2, the cells one and two above are yielded at costs 1 and 2; a third
				// step would cost 3 and stops the climb.
				if(IsStoppableCell(node.x, node.y))
				{
					double cost = 0f;
					for(int i = 0;; i++)
					{
						var from = new Point2(node.x, node.y + i);
						var to = new Point2(node.x, node.y + i + 1);
						if(!Contains(to.x, to.y))
						{
							break;
						}
						if(costs[to.x, to.y] == null)
						{
							break;
						}
						cost += GetCost(from, Point2.Up);
						if(cost > UpRange) break;
						yield return new KeyValuePair<Point2, double>(to, cost);
						if(IsStoppableCell(to.x, to.y))
						{
							break; // can stop
						}
					}
				}
			}

			if((StoppableCellTypes & CellTypes.Air) != 0)
			{
				// 空移動できる場合は、直進方向のコストだけを計算する
				var next = Point2.Down + node;
				if(Contains(next.x, next.y))
				{
					if(costs[next.x, next.y] != null)
					{
						var cost = GetCost(node, Point2.Down);
						yield return new KeyValuePair<Point2, double>(next, cost);
					}
				}
			}
			else
			{
				{
					double downCost = 0f;
					// Falling passes through cells without yielding them and yields only the first
					// stoppable cell below, at the summed cost, if that cost stays within
					// DownRange.
					for(int i = node.y - 1; 0 <= i; i--)
					{
						var to = new Point2(node.x, i);
						var from = new Point2(node.x, i + 1);
						if(costs[to.x, to.y] == null) break;
						downCost += GetCost(from, Point2.Down);
						if(downCost > DownRange) break;
						if(IsStoppableCell(to.x, to.y))
						{
							yield return new KeyValuePair<Point2, double>(to, downCost);
							break;
						}
					}
				}
			}

			// 斜め
			if(cells[node.x, node.y].HalfUp)
			{
				{
					// From a half-raised cell, diagonal steps go up-left and up-right, and only
					// onto cells that are not half-raised.
					var direction = new Point2(-1, 1);
					var next = direction + node;
					if(Contains(next.x, next.y))
					{
						if(!cells[next.x, next.y].HalfUp)
						{
							if(costs[next.x, next.y] != null)
							{
								var cost = GetCost(node, direction);
								yield return new KeyValuePair<Point2, double>(next, cost);
							}
						}
					}
				}
				{
					var direction = new Point2(1, 1);
					var next = direction + node;
					if(Contains(next.x, next.y))
					{
						if(!cells[next.x, next.y].HalfUp)
						{
							if(costs[next.x, next.y] != null)
							{
								var cost = GetCost(node, direction);
								yield return new KeyValuePair<Point2, double>(next, cost);
							}
						}
					}
				}
			}

			if(!cells[node.x, node.y].HalfUp)
			{
				{
					// From a level cell, diagonal steps go down-left and down-right, and only onto
					// half-raised cells.
					var direction = new Point2(-1, -1);
					var next = direction + node;
					if(Contains(next.x, next.y))
					{
						if(cells[next.x, next.y].HalfUp)
						{
							if(costs[next.x, next.y] != null)
							{
								var cost = GetCost(node, direction);
								yield return new KeyValuePair<Point2, double>(next, cost);
							}
						}
					}
				}
				{
					var direction = new Point2(1, -1);
					var next = direction + node;
					if(Contains(next.x, next.y))
					{
						if(cells[next.x, next.y].HalfUp)
						{
							if(costs[next.x, next.y] != null)
							{
								var cost = GetCost(node, direction);
								yield return new KeyValuePair<Point2, double>(next, cost);
							}
						}
					}
				}
			}
		}

		double GetCost(Point2 from, Point2 direction)
		{
			var to = from + direction;
			// Callers check that the target is enabled first; a null cost here would throw.
			var cost = costs[to.x, to.y].Value;
			if(DirectionCostMap != null)
			{
				double directionCost;
				if(DirectionCostMap.TryGetValue(direction, out directionCost))
				{
					cost += directionCost;
				}
			}
			return cost;
		}

		public int Width => costs.GetLength(0);
		public int Height => costs.GetLength(1);

		public DistanceMap<Point2> ComputeDistancesFrom(Point2 node, double maxDistance = double.PositiveInfinity)
		{
			return GraphUtil.ComputeDistances(this, node, maxDistance);
		}
	}
}
