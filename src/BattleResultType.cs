/*
 * Two battle outcomes, Win as 0 and Lose as 1.
 */
namespace TORVAVIA
{
	public enum BattleResultType
	{
		Win,
		Lose,
	}
}
