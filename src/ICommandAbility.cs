/*
 * Adds a sorting order and three boolean flags to IActionAbility.
 */
namespace TORVAVIA
{


	public interface ICommandAbility : IActionAbility
	{
		int SortingOrder { get; }
		bool IsWaitAbility { get; }
		bool IsMajorActionAbility { get; }
		bool ForceEnable { get; }
	}
}
