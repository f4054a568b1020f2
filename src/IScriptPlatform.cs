/*
 * Exposes a TalkSystem and a LetterBox through read-only properties.
 */
namespace TORVAVIA
{
	public interface IScriptPlatform
	{
		TalkSystem TalkSystem { get; }
		LetterBox LetterBox { get; }
	}
}
