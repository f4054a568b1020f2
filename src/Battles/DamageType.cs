/*
 * Two damage kinds, Damage at 0 and Heal at 1.
 */
namespace TORVAVIA.Battles
{
	public enum DamageType
	{
		Damage,
		Heal,
	}
}
