/*
 * Equipment kinds numbered 0 to 10, with その他 as 0.
 */
namespace TORVAVIA
{
	public enum EquipmentArticleType
	{
		その他,
		剣,
		槍,
		杖,
		弓,
		鎧,
		服,
		盾,
		腕,
		頭,
		足,
	}
}
