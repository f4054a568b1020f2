using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MiniJSON;
using TORVAVIA;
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

		/// <summary>
		/// What the game logs (Debug.Log..., the exceptions it catches) during the test.
		/// </summary>
		protected readonly StringWriter log = new StringWriter();
		readonly TextWriter standardError = Console.Error;

		protected GameTest()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
			Console.SetError(log);
			Restart();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			Console.SetError(standardError);
			if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
		}

		/// <summary>
		/// As a new run of the program: a clean engine, prefs read again from the file, and none of the save
		/// slots, the assets its loaders cache, the config or the loaded UIResource that the game keeps in memory.
		/// </summary>
		protected void Restart()
		{
			EngineLoop.Reset();
			((IDictionary)typeof(TORVAVIA.SaveData).GetField("caches", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			foreach (var loader in new[] { typeof(CachedResourceLoader<Shell>), typeof(WeakCachedResourceLoader<Ability>), typeof(WeakCachedResourceLoader<Article>),
				typeof(WeakCachedResourceLoader<Job>), typeof(WeakCachedResourceLoader<Talker>) })
			{
				((IDictionary)loader.GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			}
			TORVAVIA.SystemData.Config = null;
			typeof(TORVAVIA.UIResource).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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

		/// <summary>
		/// Writes a game's data with the base party (summoner, warrior, archer) into save slot 0, as the game's own save
		/// does, and loads it from the title's list onto the world map.
		/// </summary>
		protected void LoadBasePartyFromTitle(Dictionary<string, object> gameData)
		{
			FileUtil.SaveJson("0.dat", new Dictionary<string, object> { { "gameData", Json.Serialize(gameData) },
				{ "headline", new Dictionary<string, object> { { "slaves", new List<object> { "ウォリアーA", "アーチャーA" } } } } });
			Start("Main", 3);
			Run("click Screen", "wait 2", "click Load", "click SaveDataViewItem(Clone)", "wait 2");
		}

		/// <summary>
		/// A ghost as a save's JSON holds it, with the abilities it has unlocked.
		/// </summary>
		protected static Dictionary<string, object> Ghost(string id, ShellType shell, int level, string job, params string[] abilities)
		{
			return new Dictionary<string, object>
			{
				{ "id", id }, { "shell", (int)shell }, { "level", level }, { "job", job }, { "name", null }, { "experience", 0 },
				{ "unlockAbilityPoints", new Dictionary<string, object>() }, { "statusUppedCounts", new Dictionary<string, object>() },
				{ "abilityLevelUppedCounts", abilities.ToDictionary(a => a, a => (object)0) }, { "equipArticles", new List<object> { null, null, null } },
			};
		}
	}
}
