// Stand-in for the UnityEngine enums that uGUI's Canvas and Text use: RenderMode, HorizontalWrapMode, VerticalWrapMode.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1
	}

	public enum VerticalWrapMode
	{
		Truncate = 0,
		Overflow = 1
	}
}
