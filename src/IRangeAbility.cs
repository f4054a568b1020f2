/*
 * Range bounds, area shape, MP cost and a zero-power check; MinRange is a float and MaxRange an
 * int.
 */
namespace TORVAVIA
{
	public interface IRangeAbility
	{
		int MaxRange { get; }
		float MinRange { get; }
		AreaType Range { get; }
		int MPCost { get; }
		bool PowerIsZero { get; }
	}
}
