/*
 * No member is 0, so the default value matches none of them.
 */
namespace TORVAVIA
{
	public enum EngageAbilityType
	{
		Attack = 2,
		Support = 3,
		Wait = 4,
	}
}
