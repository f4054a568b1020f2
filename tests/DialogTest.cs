/*
 * Starts Main as the host does, then drives it with typed host commands such as click, key and
 * wait, and asserts on the screen text that Run returns. The config and scene checks read the
 * audio managers, their AudioSources, Localization and SceneManager directly instead.
 */
using TORVAVIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Dialogs, the applied config and the switch between scenes, with Main started as the host starts it.
	/// </summary>
	public class DialogTest : GameTest
	{
		[Fact]
		public void AConfirmDialogCallsBackThePressedButtonAndCloses()
		{
			Start("Main");
			string pressed = null;
			// The callbacks only record which button ran, so the test can see which of the two
			// fired.
			UIResource.Instance.CreateConfirmDialog("Message", "Yes", "No", () => pressed = "yes", () => pressed = "no");
			// A short wait lets the dialog appear before the screen is read.
			var screen = Run("wait 0.1");
			Assert.Contains("Message", screen);
			Assert.Contains("Yes", screen);
			Assert.Contains("No", screen);

			// CancelButton must run the second callback and remove the dialog's text from the
			// screen.
			screen = Run("click CancelButton", "wait 0.1");
			Assert.Equal("no", pressed);
			Assert.DoesNotContain("Message", screen);

			// Only the submit callback is passed this time; SubmitButton must still run it.
			UIResource.Instance.CreateConfirmDialog("Message", "Yes", "No", () => pressed = "yes");
			Run("click SubmitButton", "wait 0.1");
			Assert.Equal("yes", pressed);
		}

		[Fact]
		public void TheBackKeyCancelsADialogOnlyWhenItIsAsked()
		{
			Start("Main");
			var canceled = 0;
			// The final false makes the dialog ignore the Cancel key: its text stays and its
			// cancel callback is not run.
			UIResource.Instance.CreateConfirmDialog("Kept", "Yes", "No", null, () => canceled++, false);
			Assert.Contains("Kept", Run("key Cancel", "wait 0.1"));
			Assert.Equal(0, canceled);

			// The notice opens over the kept dialog, so the one Cancel press should close only the
			// notice, leaving the count at 1 and Kept still shown.
			UIResource.Instance.CreateNotice("Notice text", () => canceled++);
			var screen = Run("key Cancel", "wait 0.1");
			Assert.Equal(1, canceled);
			Assert.DoesNotContain("Notice text", screen);
			Assert.Contains("Kept", screen);
		}

		[Fact]
		public void ConfigApplySetsTheVolumesAndTheLanguage()
		{
			Start("Main", 0.1f);
			var config = SystemData.Config;
			// bgmVolume 1 and soundVolume 0 test both ends of the range.
			config.bgmVolume = 1;
			config.soundVolume = 0;
			config.language = "eng";
			config.Apply();
			// Full volume is expected as 0 on the manager and 1 on its AudioSource; zero is
			// expected as -80 on the manager and 0.0001, not 0, on the source.
			Assert.Equal(0, MusicManager.Instance.Volume, 4);
			Assert.Equal(-80, SoundManager.Instance.Volume, 4);
			Assert.Equal(1, MusicManager.Instance.GetComponent<AudioSource>().volume, 4);
			Assert.Equal(0.0001f, SoundManager.Instance.GetComponent<AudioSource>().volume, 6);
			Assert.Equal("eng", Localization.CurrentLanguage);
		}

		[Fact]
		public void ASceneSwitchLeavesMainAndTheNewSceneLoaded()
		{
			// Three seconds of game time is expected to bring up Prologue beside Main.
			Start("Main", 3);
			Assert.True(SceneManager.GetSceneByName("Prologue").isLoaded);
			SwitchSceneFading.LoadAsync("Title");
			// The switch fades over time, so 1.5 seconds are run before checking that Prologue
			// unloaded, Main stayed and Title became active.
			EngineLoop.RunSeconds(1.5f);
			Assert.False(SceneManager.GetSceneByName("Prologue").isLoaded);
			Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
			Assert.Equal("Title", SceneManager.GetActiveScene().name);
		}
	}
}
