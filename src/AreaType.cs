/*
 * Area shapes with fixed integer values: Distance is 0, and 1, 8 and 17 through 27 are unassigned.
 */
namespace TORVAVIA
{
	public enum AreaType
	{
		Distance,
		/// <summary>
		/// Values from here on are explicit, so inserting a member cannot shift them.
		/// </summary>
		X                       = 2,
		Cross                   = 3,
		All                     = 4,
		Cone                    = 5,
		Wire                    = 6,
		DistanceFromSummonees   = 7,
		Square                  = 9,
		FourCones               = 10,
		ThinCone                = 11,
		FourThinCones           = 12,
		ThickCone               = 13,
		FourThickCones          = 14,
		DistanceFromSubject     = 15,
		SquareFromSubject       = 16,
		Vertical                = 28,
		HorizontalLine          = 29,
		TwoHorizontalLines      = 30,
		V                       = 31,
		Parabolic               = 32,
		Ray                     = 33,
		Self                    = 34,
		Vertical3               = 35,
	}
}
