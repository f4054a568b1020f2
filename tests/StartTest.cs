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
			Assert.False(SceneManager.GetSceneByName("Prologue").isLoaded);
			EngineLoop.RunSeconds(2);
			Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
			Assert.True(SceneManager.GetSceneByName("Prologue").isLoaded);
		}
	}
}
