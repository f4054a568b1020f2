// Stand-in for UnityEngine's Input: virtual buttons, axes and the mouse position, set by the host from its commands.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// A pressed button is down (and held) for one frame and up the frame after.
		static readonly HashSet<string> s_Down = new HashSet<string>();
		static readonly HashSet<string> s_Up = new HashSet<string>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetButtonDown(string buttonName)
		{
			return s_Down.Contains(buttonName);
		}

		public static bool GetButton(string buttonName)
		{
			return s_Down.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return s_Up.Contains(buttonName);
		}

		// An axis keeps the value the host set; a button's own axis is 1 while it is held, as Unity's key axes are.
		public static float GetAxis(string axisName)
		{
			float value;
			if (s_Axes.TryGetValue(axisName, out value) && value != 0f)
			{
				return value;
			}
			return s_Down.Contains(axisName) ? 1f : 0f;
		}

		// The button is down in the next frame that runs, and up in the one after.
		public static void PressButton(string buttonName)
		{
			s_Down.Add(buttonName);
		}

		public static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		// Called at the end of each frame: this frame's presses are released.
		internal static void EndFrame()
		{
			s_Up.Clear();
			s_Up.UnionWith(s_Down);
			s_Down.Clear();
		}

		internal static void Reset()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_Axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
