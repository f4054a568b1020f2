/*
 * Plays the world map scene end to end. Each check saves a fresh party to slot 0 and loads it from
 * the title. It then clicks, drags or presses keys, or changes GameData directly, and reads the
 * screen text or the scene state. The checks cover loading and saving slots, returning to the
 * title, the points and links shown for the cleared chapters, camera panning, battles, talks, the
 * shop, the menu, and when a point can be chosen. Map points are looked up by name under
 * SelectStage/Map.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TORVAVIA;
using TORVAVIA.SelectStages;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class SelectStageTest : GameTest
	{
		/// <summary>
		/// Saves a party made by the game's own fresh build (GameData.Create(ShellType[]), which the trial leaves unused)
		/// in slot 0 with the chapters given cleared.
		/// </summary>
		static void SaveGame(params ChapterType[] cleared)
		{
			// The ShellType[] overload is not public, so reflection finds it by its parameter
			// type; with one warrior shell, the loaded party later counts two units.
			typeof(GameData).GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(ShellType[]) }, null)
				.Invoke(null, new object[] { new[] { ShellType.ウォリアーA } });
			GameData.Instance.Money = 1200;
			foreach (var chapter in cleared) GameData.Instance.ClearedChapters.Add(chapter);
			GameData.Instance.PlayLog.Append("Log.First");
			new SaveData(GameData.Instance).Save(0);
			// The instance is dropped after saving, so the map later gets its data only from the
			// file.
			GameData.Destroy();
		}

		/// <summary>
		/// From the start to the title (a click skips the prologue), where the Load button lists the slots.
		/// </summary>
		string StartAtLoadList()
		{
			Start("Main", 4);
			return Run("click Screen", "wait 2", "click Load", "wait 0.1");
		}

		/// <summary>
		/// Loads slot 0 from the title and waits on the map.
		/// </summary>
		string StartAtMap(params ChapterType[] cleared)
		{
			SaveGame(cleared);
			StartAtLoadList();
			return Run("click SaveDataViewItem(Clone)", "wait 2");
		}

		/// <summary>
		/// Clicks the talk on, a line at a time, until the condition holds.
		/// </summary>
		string TalkUntil(Func<bool> done)
		{
			var screen = "";
			// At most 40 clicks are made, so a talk that never ends stops here instead of looping.
			// The last click's screen is returned, or an empty string if the condition held from
			// the start.
			for (var i = 0; i < 40 && !done(); i++) screen = Run("click TalkSystem", "wait 0.2");
			return screen;
		}

		static Location Location(string name)
		{
			return Host.Program.Find("SelectStage/Map/" + name).GetComponent<Location>();
		}

		static string[] ShownLocations()
		{
			// Only the map's direct children that are active count, in their order in the
			// hierarchy.
			return Host.Program.Find("SelectStage/Map").transform.Cast<Transform>().Where(a => a.gameObject.activeSelf).Select(a => a.name).ToArray();
		}

		[Fact]
		public void LoadGameRestoresTheSavedPartyOnTheMap()
		{
			SaveGame(ChapterType.Stage1_1);
			var list = StartAtLoadList();
			Assert.Contains("Slot \"Data 0\"", list);
			Assert.Contains("Chapter \"Log.First\"", list);
			// The slot's headline shows a face for each battle member, here the one warrior shell.
			Assert.Contains("Face0 (ウォリアーA)", list);
			var map = Run("click SaveDataViewItem(Clone)", "wait 2");
			Assert.True(SceneManager.GetSceneByName("SelectStage").isLoaded);
			Assert.False(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.Equal(1200, GameData.Instance.Money);
			Assert.Equal(2, GameData.Instance.PartyGhosts.Count);
			Assert.Contains(ChapterType.Stage1_1, GameData.Instance.ClearedChapters);
			Assert.Contains("Money \"1200G\"", map);
			Assert.Contains("MusicManager (playing Track1)", map);
		}

		[Fact]
		public void SaveGameOverwritesTheSlotAfterConfirmingAndLoadsBack()
		{
			StartAtMap();
			GameData.Instance.Money = 777;
			var screen = Run("click MenuButton", "click Save", "click SaveDataViewItem(Clone)");
			Assert.Contains("ConfirmDialog", screen);
			Run("click SubmitButton");
			Assert.True(File.Exists(Path.Combine(dataPath, "0.dat")));
			// SavedCount is still 1 after going back through the title and reloading, so the count
			// travels in the slot.
			Assert.Equal(1, GameData.Instance.SavedCount);
			Run("click Title", "click SubmitButton", "wait 2", "click Load", "click SaveDataViewItem(Clone)", "wait 2");
			Assert.Equal(777, GameData.Instance.Money);
			Assert.Equal(1, GameData.Instance.SavedCount);
		}

		static Transform SaveSlots(string path)
		{
			return Host.Program.Find(path + "/SaveDataView/Slots/Content").transform;
		}

		[Fact]
		public void TheSaveListClosesByItsBackKeyAndShowsItsSlotsOnceWhenOpenedAgain()
		{
			SaveGame();
			StartAtLoadList();
			Assert.DoesNotContain("SaveDataViewItem", Run("key Cancel", "wait 0.1"));
			Run("click Load", "wait 0.1");
			// Closing and reopening the list gives the same child count, so the rows are not added
			// twice.
			Assert.Equal(26, SaveSlots("Title/Canvas").childCount);
			Run("click SaveDataViewItem(Clone)", "wait 2");
			var screen = Run("click MenuButton", "click Save", "key Cancel", "wait 0.1");
			Assert.Contains("Save [button]", screen);
			Assert.DoesNotContain("SaveDataViewItem", screen);
			Run("click Save");
			Assert.Equal(26, SaveSlots("SelectStage/UICanvas/Menu").childCount);
		}

		[Fact]
		public void ASlotSavedInTheOpenListAsksBeforeItIsOverwritten()
		{
			StartAtMap();
			Run("click MenuButton", "click Save");
			var slot1 = SaveSlots("SelectStage/UICanvas/Menu").GetChild(1).gameObject;
			// The first click on a slot only selects it, and a second click on the same slot asks
			// to overwrite; the clicks go straight through the pointer input.
			UnityEngine.EventSystems.PointerInput.Click(slot1, Vector2.zero);
			Assert.DoesNotContain("ConfirmDialog", Run("screen"));
			UnityEngine.EventSystems.PointerInput.Click(slot1, Vector2.zero);
			Assert.Contains("ConfirmDialog", Run("screen"));
		}

		[Fact]
		public void TitleButtonReturnsToTheTitleAfterConfirming()
		{
			StartAtMap();
			Run("click MenuButton", "click Title", "wait 1");
			// Until SubmitButton confirms, the map scene stays loaded.
			Assert.True(SceneManager.GetSceneByName("SelectStage").isLoaded);
			Run("click SubmitButton", "wait 2");
			Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
			Assert.False(SceneManager.GetSceneByName("SelectStage").isLoaded);
		}

		[Fact]
		public void TheMapShowsTheReachablePointsAndMoreAsChaptersAreCleared()
		{
			var screen = StartAtMap(ChapterType.Stage1_1);
			Assert.Equal(new[] { "Prologue", "Stage1_1", "Shop", "Stage2_1" }, ShownLocations());
			Assert.False(Location("Stage1_1").GetComponentInChildren<Renderer>());
			// Splitting the screen text on each link's line renderer entry gives one more piece
			// than there are links.
			Assert.Equal(4, screen.Split("LocationLink(Clone) (LineRenderer)").Length - 1);
			GameData.Instance.ClearedChapters.Add(ChapterType.Stage2_1);
			// Refresh is called so that the shown points reflect the chapter just added.
			Location("Prologue").GetComponentInParent<LocationManager>().Refresh();
			Assert.Equal(new[] { "Prologue", "Stage1_1", "Shop", "Stage2_1", "Stage2_1_1", "Stage2_2", "Stage2_3" }, ShownLocations());
		}

		[Fact]
		public void TheGraphCutsTheLinksOutOfPointsNotYetCleared()
		{
			StartAtMap(ChapterType.Stage1_1);
			var graph = Location("Prologue").GetComponentInParent<LocationManager>().GenerateCurrentGraph();
			// Links leave Prologue and Stage1_1, but none leave Stage2_1 or Stage2_2, which are
			// not cleared.
			Assert.Contains(Location("Stage1_1"), graph.NextNodesFrom(Location("Prologue")).Keys);
			Assert.Contains(Location("Stage2_1"), graph.NextNodesFrom(Location("Stage1_1")).Keys);
			Assert.Empty(graph.NextNodesFrom(Location("Stage2_1")));
			Assert.Empty(graph.NextNodesFrom(Location("Stage2_2")));
		}

		[Fact]
		public void DraggingOrTheAxesPanTheCameraWithinTheMap()
		{
			StartAtMap(ChapterType.Stage1_1);
			var eyeTarget = SelectStage.Instance.EyeTarget;
			// A drag far wider than the map pushes the camera target to the bounds' maximum x and
			// stops there; holding the horizontal axis then brings it back by more than 4 units.
			Run("drag DragArea -2000 0", "wait 1");
			var bounds = SelectStage.Instance.LocationManager.Bounds;
			Assert.Equal(bounds.max.x, eyeTarget.transform.position.x, 3);
			Run("axis Horizontal -1", "wait 0.5", "axis Horizontal 0", "wait 0.5");
			Assert.True(eyeTarget.transform.position.x < bounds.max.x - 4);
		}

		[Fact]
		public void AStoryChapterShowsItsViewThenStartsItsBattle()
		{
			StartAtMap(ChapterType.Stage1_1);
			// Pointing at Stage2_1 and clicking the drag area picks that point and opens its view.
			var screen = Run("point Stage2_1", "click DragArea");
			Assert.Contains("Number \"2-1\"", screen);
			Assert.Contains("Caption \"SelectStage.Stage2_1.Title\"", screen);
			Run("click Submit", "wait 3");
			Assert.Equal(ChapterType.Stage2_1, GameData.Instance.LastChapter);
			Assert.True(SceneManager.GetSceneByName("Battle").isLoaded);
			Assert.False(SelectStage.Instance.gameObject.activeSelf);
			Assert.Equal("Stage2_1(Clone)", Battle.Instance.Stage.name);
		}

		/// <summary>
		/// Picks the point and runs its battle, then leaves it through the battle's system menu (a loss).
		/// </summary>
		string EscapeFromBattleAt(string point)
		{
			Run("point " + point, "click DragArea", "click Submit", "wait 6");
			Assert.True(SceneManager.GetSceneByName("Battle").isLoaded);
			// These steps close the opening notice, escape through the system menu and confirm,
			// then click Over to return to the map.
			return Run("click Notice(Clone)", "wait 3", "click SystemMenu", "click Escape", "click SubmitButton", "wait 3", "click Over", "wait 3");
		}

		[Fact]
		public void AFreeBattleLostReturnsToTheMapUncleared()
		{
			StartAtMap(ChapterType.Stage1_1, ChapterType.Stage2_1);
			var screen = EscapeFromBattleAt("Stage2_1_1");
			Assert.False(SceneManager.GetSceneByName("Battle").isLoaded);
			Assert.Contains("Stage2_1_1", screen);
			Assert.DoesNotContain(ChapterType.Stage2_1_1, GameData.Instance.ClearedChapters);
			// The escape counts as a loss, so WorstedCount goes from 0 to 1.
			Assert.Equal(1, GameData.Instance.WorstedCount);
		}

		[Fact]
		public void AnAcceptLoseBattleIsClearedEvenWhenLost()
		{
			StartAtMap();
			var screen = EscapeFromBattleAt("Stage1_1");
			Assert.False(SceneManager.GetSceneByName("Battle").isLoaded);
			// Stage1_1 counts as cleared although it was escaped, and its title becomes the last
			// play log entry.
			Assert.Contains(ChapterType.Stage1_1, GameData.Instance.ClearedChapters);
			Assert.Equal("SelectStage.Stage1_1.Title", GameData.Instance.PlayLog.Last);
			Assert.Contains("Stage2_1", screen);
		}

		[Fact]
		public void TheIntroTalkSpeaksItsFiveLinesAndReturnsToTheMap()
		{
			StartAtMap();
			var screen = Run("point Prologue", "click DragArea", "wait 1.5");
			Assert.Contains("Message \"Script.Intro.0\"", screen);
			// The system UI is hidden while the intro talk runs; the talk is over once its object
			// is inactive, and the money shows again.
			Assert.False(Host.Program.Find("SelectStage/UICanvas/SystemUI").activeSelf);
			screen = TalkUntil(() => !SelectStage.Instance.TalkSystem.gameObject.activeSelf);
			Assert.Contains("Money \"1200G\"", screen);
			// Finishing the intro records Prototype, not Prologue, as the last chapter.
			Assert.Equal(ChapterType.Prototype, GameData.Instance.LastChapter);
		}

		[Fact]
		public void TheShopTalksOnTheFirstVisitThenOffersItsChoices()
		{
			StartAtMap(ChapterType.Stage1_1);
			Run("point Shop", "click DragArea", "click Submit", "wait 1");
			// The shop counts as cleared on entry, before its first talk; the talk then runs until
			// a choice dialog exists.
			Assert.Contains(ChapterType.Shop, GameData.Instance.ClearedChapters);
			var screen = TalkUntil(() => UnityEngine.Object.FindObjectOfType<SelectDialog>());
			Assert.True(GameData.Instance.FlagManager.FirstShopIsDone);
			Assert.Contains("SelectDialogButton(Clone) [button]", screen);
			Assert.Contains("\"Shop.BuyButton\"", screen);
			Assert.Contains("MusicManager (playing Track2)", screen);
		}

		[Fact]
		public void TheMenuOpensWithTheBlurAndClosesWithout()
		{
			StartAtMap();
			// The blur on the map camera is on only while the menu is open.
			var blur = Host.Program.Find("SelectStage/EyeTarget/Camera").GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
			var screen = Run("click MenuButton");
			Assert.Contains("Save [button]", screen);
			Assert.True(blur.enabled);
			screen = Run("key Cancel", "wait 0.1");
			Assert.DoesNotContain("Save [button]", screen);
			Assert.False(blur.enabled);
		}

		[Fact]
		public void TheMenuShowsThePlayLogAndTheMoneyWindowHidesAtZero()
		{
			StartAtMap();
			GameData.Instance.PlayLog.Append("Log.Second");
			var screen = Run("click MenuButton");
			Assert.Contains(GameData.Instance.PlayLog.AllLogs, screen);
			Assert.Contains("Log.Second", screen);
			// With the money at 0, the money window is gone from the screen text after a short
			// wait.
			GameData.Instance.Money = 0;
			Assert.DoesNotContain("Money", Run("wait 0.1"));
		}

		[Fact]
		public void APointIsSelectableUntilItIsCleared()
		{
			StartAtMap();
			var symbol = Location("Stage1_1").Symbol;
			Assert.True(symbol.IsSelectable);
			GameData.Instance.ClearedChapters.Add(ChapterType.Stage1_1);
			// Marking the chapter cleared changes the symbol at once, without a refresh.
			Assert.False(symbol.IsSelectable);
		}

		[Fact]
		public void OfTwoAlternativesOnlyTheFirstClearedStays()
		{
			StartAtMap();
			GameData.Instance.ClearedChapters.Add(ChapterType.Stage2_3);
			// Clearing Stage2_3 also closes Stage2_2, while Stage2_3 itself shows as cleared.
			Assert.False(Location("Stage2_2").Symbol.IsSelectable);
			Assert.False(Location("Stage2_3").Symbol.IsSelectable);
			Assert.True(Location("Stage2_3").Symbol.IsCleared);
		}

		[Fact]
		public void AFreeBattleStaysSelectableWhenCleared()
		{
			StartAtMap();
			GameData.Instance.ClearedChapters.Add(ChapterType.Stage2_1_1);
			Assert.True(Location("Stage2_1_1").Symbol.IsSelectable);
		}

		[Fact]
		public void TheShopStaysSelectableWhenCleared()
		{
			StartAtMap();
			GameData.Instance.ClearedChapters.Add(ChapterType.Shop);
			Assert.True(Location("Shop").Symbol.IsSelectable);
		}

		[Fact]
		public void ALoseCountPointIsSelectableOnlyAfterMoreLosses()
		{
			StartAtMap();
			var symbol = Location("Stage2_3_1").Symbol;
			Assert.False(symbol.IsSelectable);
			// With WorstedCount at 0 this point cannot be chosen; at 1 it can.
			GameData.Instance.WorstedCount = 1;
			Assert.True(symbol.IsSelectable);
		}
	}
}
