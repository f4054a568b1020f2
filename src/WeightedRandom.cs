using System.Collections.Generic;


namespace TORVAVIA
{
	/// <summary>
	/// Values with weights; a draw picks each with a chance in proportion to its weight, from
	/// UnityEngine.Random.
	/// </summary>
	public class WeightedRandom<T>
	{
		public List<T> Values { get; private set; } = new List<T>();


		public void Add(float weight, T value)
		{
			weights.Add(weight);
			Values.Add(value);
		}


		/// <summary>
		/// The index into Values of a weighted draw; -1 when there are no values. With every
		/// weight zero the first value is drawn.
		/// </summary>
		public int SelectIndex()
		{
			if (Values.Count == 0) return -1;
			var total = 0f;
			foreach (var w in weights) total += w;
			var r = UnityEngine.Random.Range(0f, total);
			for (var i = 0; i < weights.Count; i++)
			{
				if (r < weights[i]) return i;
				r -= weights[i];
			}
			// Reached when r lands on the total itself (Range's max is inclusive); the last value
			// with weight is taken.
			for (var i = weights.Count - 1; i >= 0; i--)
			{
				if (weights[i] > 0) return i;
			}
			return 0;
		}


		public void Remove(int index)
		{
			weights.RemoveAt(index);
			Values.RemoveAt(index);
		}


		private readonly List<float> weights = new List<float>();
	}
}
