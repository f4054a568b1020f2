/*
 * Two growth kinds, Default at 0 and Slow at 1.
 */
namespace TORVAVIA
{
	public enum GrowType
	{
		Default,
		Slow,
	}
}
