/*
 * Battle event kinds, with EquipmentStolen as the only member.
 */
namespace TORVAVIA.Battles
{
	public enum EventType
	{
		EquipmentStolen,
	}
}
