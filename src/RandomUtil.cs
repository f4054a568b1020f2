using System.Collections.Generic;


namespace TORVAVIA
{
	/// <summary>
	/// Draws from UnityEngine.Random, so a seeded run repeats.
	/// </summary>
	public static class RandomUtil
	{
		public static void Shuffle<T>(ref List<T> list)
		{
			Shuffle(list);
		}


		/// <summary>
		/// Shuffles the list in place (Fisher-Yates) and returns it.
		/// </summary>
		public static List<T> Shuffle<T>(List<T> list)
		{
			for (var i = list.Count - 1; i > 0; i--)
			{
				var j = UnityEngine.Random.Range(0, i + 1);
				var t = list[i];
				list[i] = list[j];
				list[j] = t;
			}
			return list;
		}
	}
}
