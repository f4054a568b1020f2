// Stand-in for UnityEngine's Space: the coordinate space of Transform.Rotate and Translate.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
