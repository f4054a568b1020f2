/*
 * Two sides, Friend at 0 and Enemy at 1; AbilityWindow branches on Friend.
 */
namespace TORVAVIA
{
	public enum PartyType
	{
		Friend,
		Enemy,
	}
}
