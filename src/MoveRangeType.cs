/*
 * Four movement-range kinds, with Default as 0.
 */
namespace TORVAVIA
{
	public enum MoveRangeType
	{
		Default,
		Cross,
		NearFriend,
		Teleport,
	}
}
