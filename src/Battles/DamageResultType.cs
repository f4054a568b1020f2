/*
 * Success is 0, so a default value reads as Success.
 */
namespace TORVAVIA.Battles
{
	public enum DamageResultType
	{
		Success,
		Fail,
	}
}
