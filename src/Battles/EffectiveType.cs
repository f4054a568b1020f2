/*
 * Three effectiveness levels, with Normal as 0 and so the default.
 */
namespace TORVAVIA.Battles
{
	public enum EffectiveType
	{
		Normal,
		Resist,
		Weak,
	}
}
