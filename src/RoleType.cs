/*
 * Two roles, Default as 0 and Attacker as 1.
 */
namespace TORVAVIA
{
	public enum RoleType
	{
		Default,
		Attacker,
	}
}
