// Stand-in for UnityEngine's TransparencySortMode: how a camera orders transparent objects (kept, not used).
namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2,
		CustomAxis = 3
	}
}
