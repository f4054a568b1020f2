// The developer start Simulate (GAME_START_SCENE=Simulate): the managers, as Main holds them, and beside them the scene
// Simulator with the simulator, since each battle hides the roots of the simulator's own scene.
using TORVAVIA;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static partial class Scenes
	{
		static void BuildSimulate(Transform root)
		{
			Managers(root);
			SceneManager.LoadScene("Simulator", LoadSceneMode.Additive);
		}

		static void BuildSimulator(Transform root)
		{
			Add<Simulate>(root.gameObject, "stagePrefab", Referer("Stages/FreeBattle"));
		}
	}
}
