/*
 * Boots the Main scene and steps the engine to check the scene chain: a splash in Main, then the
 * prologue, then the title. It also checks that a click skips the prologue and that the reset key
 * returns to Main. Scene state is read from SceneManager after each run of waits.
 */
using TORVAVIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class StartTest : GameTest
	{
		[Fact]
		public void MainPlaysItsSplashThenLoadsItsInitialScene()
		{
			Start("Main", 1);
			// Right after start the prologue is not loaded yet; two more seconds bring it in.
			Assert.False(SceneManager.GetSceneByName("Prologue").isLoaded);
			EngineLoop.RunSeconds(2);
			Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
			Assert.True(SceneManager.GetSceneByName("Prologue").isLoaded);
		}

		[Fact]
		public void MainRunsItsShellCacheAndLocalizationTableWithoutError()
		{
			Start("Main", 3);
			// An empty log means no errors were written during startup.
			Assert.Equal("", log.ToString());
			Assert.Equal("Title.startWhenSaveDataFound", Localization.Get("Title.startWhenSaveDataFound"));
		}

		[Fact]
		public void PrologueDrawsItsMapsAndTextsThenLoadsTitle()
		{
			Start("Main", 3);
			var seen = "";
			// Waits at most 40 seconds, one at a time, adding every screen to seen so that texts
			// shown and later removed are still found.
			for (var i = 0; i < 40 && !SceneManager.GetSceneByName("Title").isLoaded; i++) seen += Run("wait 1");
			Assert.Contains("Tile(Clone) (PrologueTile)", seen);
			Assert.Contains("Script.Prologue.00", seen);
			Assert.Contains("Script.Prologue.11", seen);
			Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.False(SceneManager.GetSceneByName("Prologue").isLoaded);
		}

		[Fact]
		public void AClickOnThePrologueSkipsToTitle()
		{
			Start("Main", 3);
			Run("click Screen", "wait 1");
			Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.False(SceneManager.GetSceneByName("Prologue").isLoaded);
		}

		[Fact]
		public void ResetReloadsMainFromTheTitle()
		{
			Start("Main", 3);
			// Skips to the title, then presses the reset key.
			Run("click Screen", "wait 1", "key Reset", "wait 0.1");
			Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
			EngineLoop.RunSeconds(3);
			// Main plays its splash again and reloads the prologue.
			Assert.True(SceneManager.GetSceneByName("Prologue").isLoaded);
		}
	}
}
