using System.Collections.Generic;


namespace TORVAVIA
{
	public static class GraphUtil
	{
		/// <summary>
		/// Dijkstra from start over the graph's next-node distances, keeping the nodes whose
		/// shortest distance is at most maxDistance. A node reached at the same shortest distance
		/// from several neighbours keeps them all, so the map can give every equal-cost route.
		/// Costs must not be negative.
		/// </summary>
		public static DistanceMap<T> ComputeDistances<T>(IGraph<T> graph, T start, double maxDistance)
		{
			var distances = new Dictionary<T, double>();
			var predecessors = new Dictionary<T, List<T>>();
			var settled = new HashSet<T>();
			var queue = new PriorityQueue<T, double>();

			distances[start] = 0;
			queue.Enqueue(start, 0);
			T node;
			double distance;
			while (queue.TryDequeue(out node, out distance))
			{
				// A node is queued again each time its distance drops; only its first dequeue
				// counts.
				if (settled.Contains(node)) continue;
				settled.Add(node);

				foreach (var next in graph.GetNextNodeDistancFrom(node))
				{
					// Settled nodes are never given new predecessors, so routes only run from
					// earlier settled nodes to later ones and can't loop, even over zero costs.
					if (settled.Contains(next.Key)) continue;
					var nextDistance = distance + next.Value;
					if (nextDistance > maxDistance) continue;

					double known;
					if (!distances.TryGetValue(next.Key, out known) || nextDistance < known)
					{
						distances[next.Key] = nextDistance;
						predecessors[next.Key] = new List<T> { node };
						queue.Enqueue(next.Key, nextDistance);
					}
					else if (nextDistance == known)
					{
						var list = predecessors[next.Key];
						if (!list.Contains(node)) list.Add(node);
					}
				}
			}

			return new DistanceMap<T>(start, distances, predecessors);
		}
	}
}
