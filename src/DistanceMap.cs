using System.Collections.Generic;


namespace TORVAVIA
{
	/// <summary>
	/// The result of GraphUtil.ComputeDistances: the shortest distance from Pivot to every node
	/// reached, and for each node every neighbour it can be reached from at that distance.
	/// </summary>
	public class DistanceMap<T>
	{
		public DistanceMap(T pivot, Dictionary<T, double> distances, Dictionary<T, List<T>> predecessors)
		{
			this.Pivot = pivot;
			this.Distances = distances;
			this.predecessors = predecessors;
		}


		/// <summary>
		/// The start node. It is in Distances at distance 0.
		/// </summary>
		public T Pivot { get; private set; }

		/// <summary>
		/// Every node reached within the maximum distance, with its shortest distance.
		/// </summary>
		public Dictionary<T, double> Distances { get; private set; }


		/// <summary>
		/// Every shortest route from Pivot to goal. Each route lists the nodes before the goal,
		/// from Pivot on, so Pivot comes first and the goal is left out; a goal equal to Pivot
		/// gives one empty route, and a goal not reached gives none.
		/// </summary>
		public IEnumerable<List<T>> ComputeAllRelayPointsTo(T goal)
		{
			if (!Distances.ContainsKey(goal)) yield break;
			if (EqualityComparer<T>.Default.Equals(goal, Pivot))
			{
				yield return new List<T>();
				yield break;
			}
			foreach (var previous in PredecessorsOf(goal))
			{
				foreach (var route in ComputeRoutesTo(previous))
				{
					yield return route;
				}
			}
		}


		/// <summary>
		/// Every shortest route from Pivot to node, both included.
		/// </summary>
		private IEnumerable<List<T>> ComputeRoutesTo(T node)
		{
			if (EqualityComparer<T>.Default.Equals(node, Pivot))
			{
				yield return new List<T> { node };
				yield break;
			}
			foreach (var previous in PredecessorsOf(node))
			{
				foreach (var route in ComputeRoutesTo(previous))
				{
					route.Add(node);
					yield return route;
				}
			}
		}


		private IEnumerable<T> PredecessorsOf(T node)
		{
			List<T> list;
			if (predecessors.TryGetValue(node, out list)) return list;
			return new T[0];
		}


		private readonly Dictionary<T, List<T>> predecessors;
	}
}
