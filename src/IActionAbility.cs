/*
 * Checks whether a unit can use the ability and gives cast data and its MP, money and item costs.
 */
namespace TORVAVIA
{
	public interface IActionAbility
	{
		int CastCount { get; }
		bool IsEnable(Battles.Unit unit, bool moved, bool usedMajorActionAbility);
		bool UseActionPoint { get; }
		string CastName { get; }
		int MPCost { get; }
		int GetMoneyCost(int unitLevel);
		Article ConsumeArticle { get; }
	}
}
