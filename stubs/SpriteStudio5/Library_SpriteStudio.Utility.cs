// Stand-in for the SpriteStudio 5 player's namespace Library_SpriteStudio.Utility, which Script_SpriteStudio_ControlPrefab imports and uses nothing from.
namespace Library_SpriteStudio.Utility
{
	/// <summary>
	/// Holds nothing; it makes the namespace exist.
	/// </summary>
	internal static class NamespaceHolder
	{
	}
}
