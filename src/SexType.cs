/*
 * Three values, with Undefined as 0 and so the default.
 */
namespace TORVAVIA
{
	public enum SexType
	{
		Undefined,
		Male,
		Female,
	}
}
