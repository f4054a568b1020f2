/*
 * Gathers key names in one place as Japanese string constants.
 */
namespace TORVAVIA
{
	public static class Key
	{
		public const string cancel = "キャンセル";
		public const string submit = "決定";
		public const string menu = "メニュー";
		public const string horizontal = "左右";
		public const string vertical = "上下";
		public const string Reset = "リセット";
		public const string Screenshot = "スクショ";
	}
}
