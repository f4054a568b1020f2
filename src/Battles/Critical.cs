/*
 * Three Critical values: Fail 0, Success 1, Strong 2.
 */
namespace TORVAVIA.Battles
{
	public enum Critical
	{
		Fail,
		Success,
		Strong,
	}

}
