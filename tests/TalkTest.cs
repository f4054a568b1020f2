using System;
using System.IO;
using System.Reflection;
using TORVAVIA;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Talk scenes, the simulator, the map viewer and the set-name view.
	/// </summary>
	public class TalkTest : GameTest
	{
		/// <summary>
		/// Saves a fresh party (the game's own GameData.Create(ShellType[]), which the trial leaves unused) in slot 0
		/// with the chapters given cleared.
		/// </summary>
		static void SaveGame(params ChapterType[] cleared)
		{
			typeof(GameData).GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(ShellType[]) }, null)
				.Invoke(null, new object[] { new[] { ShellType.ウォリアーA } });
			foreach (var chapter in cleared) GameData.Instance.ClearedChapters.Add(chapter);
			new SaveData(GameData.Instance).Save(0);
			GameData.Destroy();
		}

		/// <summary>
		/// Loads slot 0 from the title and starts the story point Stage2_2, whose adventure plays before its battle.
		/// </summary>
		string StartStage2_2()
		{
			SaveGame(ChapterType.Stage1_1, ChapterType.Stage2_1);
			Start("Main", 4);
			Run("click Screen", "wait 2", "click Load", "click SaveDataViewItem(Clone)", "wait 2");
			return Run("point Stage2_2", "click DragArea", "click Submit", "wait 2");
		}

		[Fact]
		public void AStoryPointPlaysItsAdventureBeforeItsBattle()
		{
			var screen = StartStage2_2();
			Assert.True(SceneManager.GetSceneByName("Adventure").isLoaded);
			Assert.False(SelectStage.Instance.gameObject.activeSelf);
			Assert.Contains("Still (Demo)", screen);
			Assert.Contains("Message \"Script.Adventure.0\"", screen);
			Run("click TalkSystem", "wait 1", "key Submit", "wait 2");
			Assert.False(SceneManager.GetSceneByName("Adventure").isLoaded);
			Assert.Equal("Stage2_1(Clone)", Battle.Instance.Stage.name);
		}

		[Fact]
		public void ALineTypesOutAndAClickFinishesItBeforeTheNextShowsItsSpeaker()
		{
			StartStage2_2();
			// The talker may come from the weak cache at once or load over a frame or two, so the line is read
			// when it has typed past its start whichever way, and before its end.
			var screen = Run("click TalkSystem", "wait 0.13");
			Assert.Contains("Message \"Script.Ad", screen);
			Assert.DoesNotContain("Message \"Script.Adventure.1\"", screen);
			Assert.Contains("Name \"巫女\"", screen);
			Assert.Contains("Right (巫女)", screen);
			screen = Run("click TalkSystem");
			Assert.Contains("Message \"Script.Adventure.1\"", screen);
			Assert.True(SceneManager.GetSceneByName("Adventure").isLoaded);
		}

		[Fact]
		public void TheSimulatorPlaysBattlesUnderAIAndMovesTheEnemyLevelUp()
		{
			SaveGame();
			var log = new StringWriter();
			Console.SetError(log);
			Start("Simulate", 5);
			// Each battle's purpose notice waits for a click.
			for (var i = 0; i < 40 && !log.ToString().Contains("total test count : 2"); i++)
			{
				if (Run("wait 1").Contains("Notice(Clone)")) Run("click Notice(Clone)");
			}
			Assert.Contains("total test count : 2, current enemy level offset : 2", log.ToString());
		}

		[Fact]
		public void SetNameViewGivesTheEnteredNameOnSubmitAndNullOnCancel()
		{
			Start("Main", 0);
			string name = "none";
			SetNameView.Create("Caption", "OK", "Cancel", "Ghost", a => name = a);
			var screen = Run("screen");
			Assert.Contains("Caption \"Caption\"", screen);
			Assert.Contains("InputField {Ghost}", screen);
			screen = Run("type InputField Alice", "click SubmitButton");
			Assert.Equal("Alice", name);
			Assert.DoesNotContain("SetNameView", screen);
			SetNameView.Create("Caption", "OK", "Cancel", "Ghost", a => name = a);
			Run("click CancelButton");
			Assert.Null(name);
		}

		[Fact]
		public void TiledMapLoaderBuildsItsMapOnItsOwn()
		{
			Start("TiledMapLoader", 1);
			var loader = UnityEngine.Object.FindObjectOfType<TiledMapLoader>();
			Assert.True(loader.Finished);
			var ground = loader.transform.Find("Ground");
			Assert.Equal(9, ground.childCount);
			Assert.Equal(new Vector3(2.5f, 2.5f, 0f), ground.GetChild(8).position);
		}
	}
}
