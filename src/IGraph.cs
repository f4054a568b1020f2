/*
 * Gives each neighbour of a node paired with a double distance.
 */
using System.Collections.Generic;

namespace TORVAVIA
{
	public interface IGraph<T>
	{
		IEnumerable<KeyValuePair<T, double>> GetNextNodeDistancFrom(T node);
	}
}
