/*
 * Tests the title screen after booting and skipping the prologue. The checks cover its buttons,
 * the guid kept in PlayerPrefs, and the blur that eases off. They also cover the new-game path and
 * its prompt when a save exists, and the config view's BGM slider surviving a restart. Quitting is
 * checked too. Each test reads the screen text and the error log after scripted clicks and keys.
 */
using System.IO;
using TORVAVIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Tests
{
	public class TitleTest : GameTest
	{
		/// <summary>
		/// Boots, skips the prologue and gives the title's screen once its blur has eased off.
		/// </summary>
		string StartAtTitle()
		{
			Start("Main", 3);
			// Two seconds give the blur time to ease off before the screen is returned.
			return Run("click Screen", "wait 2");
		}

		[Fact]
		public void TitleOffersItsButtonsWritesTheGuidOnceAndEasesTheBlurOff()
		{
			var screen = StartAtTitle();
			Assert.Contains("Start [button]", screen);
			// With no save on disk, Load is shown but turned off.
			Assert.Contains("Load [button off]", screen);
			Assert.Contains("Config [button]", screen);
			Assert.Contains("Quit [button]", screen);
			Assert.False(Host.Program.Find("Title/Camera").GetComponent<BlurOptimized>().enabled);
			var guid = PlayerPrefs.GetString("guid");
			Assert.NotEmpty(guid);
			// After a reset and a second trip to the title, the guid written the first time is
			// kept.
			Run("key Reset", "wait 3", "click Screen", "wait 2");
			Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.Equal(guid, PlayerPrefs.GetString("guid"));
		}

		[Fact]
		public void NewGameStopsAtTheEncryptedTrialData()
		{
			StartAtTitle();
			Run("click Start", "wait 1");
			// Starting a new game logs a NotSupportedException and stays on the title.
			Assert.Contains("NotSupportedException", log.ToString());
			Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.False(SceneManager.GetSceneByName("SelectStage").isLoaded);
		}

		[Fact]
		public void NewGameAsksFirstWhenASaveIsPresent()
		{
			Directory.CreateDirectory(dataPath);
			// Any file named 3.dat in the data path counts as a save, even one holding only an
			// empty JSON object, and it turns Load on.
			File.WriteAllText(Path.Combine(dataPath, "3.dat"), "{}");
			Assert.Contains("Load [button]", StartAtTitle());
			var screen = Run("click Start");
			Assert.Contains("Message \"Title.startWhenSaveDataFound\"", screen);
			Assert.DoesNotContain("NotSupportedException", log.ToString());
			// Confirming the prompt then reaches the same exception as a plain new game.
			Run("click SubmitButton", "wait 1");
			Assert.Contains("NotSupportedException", log.ToString());
		}

		[Fact]
		public void ConfigAppliesASliderAndKeepsItAcrossARestart()
		{
			StartAtTitle();
			var screen = Run("click Config");
			Assert.Contains("BGM <0.5>", screen);
			Run("slider BGM 1");
			Assert.Equal(0f, MusicManager.Instance.Volume, 3);
			Run("click Close");
			Restart();
			StartAtTitle();
			// The slider's value is read back after Restart, so it must be kept outside the
			// running game.
			Assert.Equal(0f, MusicManager.Instance.Volume, 3);
			Assert.Contains("BGM <1>", Run("click Config"));
		}

		[Fact]
		public void QuitEndsTheProgram()
		{
			StartAtTitle();
			Run("click Quit");
			Assert.True(EngineLoop.QuitRequested);
		}

		[Fact]
		public void CancelReachesTheBackKeyButtonOfTheConfigView()
		{
			StartAtTitle();
			Assert.Contains("ConfigView", Run("click Config"));
			// The Cancel key closes the config view through its back-key button.
			Assert.DoesNotContain("ConfigView", Run("key Cancel", "wait 0.1"));
		}
	}
}
