using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test starts on a clean engine with its own empty save folder.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			EngineLoop.Reset();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		}

		/// <summary>
		/// Starts the game from a scene as the host does and runs frames for that much game time.
		/// </summary>
		protected void Start(string scene = "Main", float seconds = 0)
		{
			Host.Program.Start(scene);
			EngineLoop.RunSeconds(seconds);
		}

		/// <summary>
		/// Runs the host's typed commands, one a line, and gives the screen after them.
		/// </summary>
		protected string Run(params string[] lines)
		{
			foreach (var line in lines) Host.Program.Run(line);
			return Host.Program.Screen();
		}
	}
}
