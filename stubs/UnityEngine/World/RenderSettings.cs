// Stand-in for UnityEngine's RenderSettings and UnityEngine.Rendering.AmbientMode: the scene's lighting settings, kept as values.
namespace UnityEngine.Rendering
{
	public enum AmbientMode
	{
		Skybox = 0,
		Trilight = 1,
		Flat = 3,
		Custom = 4
	}
}

namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Rendering.AmbientMode ambientMode { get; set; } = Rendering.AmbientMode.Skybox;
		public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
		public static Material skybox { get; set; }

		// back to a new scene's settings (called by WorldState.Reset)
		internal static void Reset()
		{
			ambientMode = Rendering.AmbientMode.Skybox;
			ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
			skybox = null;
		}
	}
}
