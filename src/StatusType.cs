/*
 * Stats numbered 0 to 16, starting with HP and MP.
 */
namespace TORVAVIA
{
	public enum StatusType
	{
		HP,
		MP,
		攻撃,
		魔攻,
		敏捷,
		防御,
		魔防,
		命中,
		回避,
		魔回避,
		必殺,
		MP回復,
		移動,
		上方移動,
		下方移動,
		射程,
		抵抗,
	}
}
