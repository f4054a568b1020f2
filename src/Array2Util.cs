/*
 * ORs src into dest cell by cell; src needs at least dest's size.
 */
using TORVAVIA;

namespace TORVAVIA
{
	public static class Array2Util
	{
		public static void Or(ref bool[,] dest, bool[,] src)
		{
			for (int i = 0; i < dest.GetLength(0); i++)
			{
				for (int j = 0; j < dest.GetLength(1); j++)
				{
					dest[i, j] |= src[i, j];
				}
			}
		}
	}
}
