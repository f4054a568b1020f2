/*
 * Flag ids 0 to 3; the last two follow 1 implicitly as 2 and 3.
 */
namespace TORVAVIA
{
	public enum Flag
	{
		はじめてのショップ = 0,

		JobChangeIsUnlocked = 1,
		魔剣ブラッドソード,
		ドラゴンメイル,
	}
}
