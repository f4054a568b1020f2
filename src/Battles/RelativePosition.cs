/*
 * Four height relations numbered 0 to 3, with SameHeight last.
 */
namespace TORVAVIA.Battles
{
	public enum RelativePosition
	{
		HigherToLower,
		LowerToHigher,
		VeryLowerToHigher,
		SameHeight,
	}

}
