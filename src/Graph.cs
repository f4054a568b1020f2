using System.Collections.Generic;


namespace TORVAVIA
{
	/// <summary>
	/// A directed graph with a cost on each link.
	/// </summary>
	public class Graph<T> : IGraph<T>
	{
		public void CreateNode(T node)
		{
			if (!links.ContainsKey(node)) links.Add(node, new Dictionary<T, double>());
		}


		/// <summary>
		/// Links from to to, creating both nodes as needed. Linking again replaces the cost.
		/// </summary>
		public void Link(T from, T to, double cost)
		{
			CreateNode(from);
			CreateNode(to);
			links[from][to] = cost;
		}


		/// <summary>
		/// Removes the link from from to to; the nodes stay.
		/// </summary>
		public void Unlink(T from, T to)
		{
			Dictionary<T, double> next;
			if (links.TryGetValue(from, out next)) next.Remove(to);
		}


		/// <summary>
		/// Every node, in the order created. Each can start links.
		/// </summary>
		public IEnumerable<T> StartingNodes
		{
			get { return new List<T>(links.Keys); }
		}


		/// <summary>
		/// The nodes linked from node, with the cost of each link. The graph's own dictionary;
		/// change the graph through Link and Unlink.
		/// </summary>
		public IDictionary<T, double> NextNodesFrom(T node)
		{
			Dictionary<T, double> next;
			if (links.TryGetValue(node, out next)) return next;
			return new Dictionary<T, double>();
		}


		public ICollection<T> ComputeAllNodes()
		{
			return new HashSet<T>(links.Keys);
		}


		public DistanceMap<T> ComputeDistancesFrom(T start, double maxDistance)
		{
			return GraphUtil.ComputeDistances(this, start, maxDistance);
		}


		public IEnumerable<KeyValuePair<T, double>> GetNextNodeDistancFrom(T node)
		{
			return NextNodesFrom(node);
		}


		private readonly Dictionary<T, Dictionary<T, double>> links = new Dictionary<T, Dictionary<T, double>>();
	}
}
