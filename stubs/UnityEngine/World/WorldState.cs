// Stand-in helper (no Unity counterpart): resets the static state of the world parts (pointer target, render settings, random seed) for EngineLoop.Reset.
namespace UnityEngine
{
	// resets the world's static state so a test can start clean
	internal static class WorldState
	{
		internal static void Reset()
		{
			Physics.PointedObject = null;
			RenderSettings.Reset();
			Random.InitState(0);
		}
	}
}
