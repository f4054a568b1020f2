/*
 * Drives the world map's party menus as a player would, starting from a fixed saved party that is
 * loaded through the title screen. The base class writes that party to slot 0 and loads it into
 * the map scene. It clicks buttons by the text they show and reads the host's screen text after
 * each click. Changes that must persist are saved to slot 1, and the game is restarted and
 * reloaded before they are checked again. The remaining checks call the ability tree costs,
 * equipment rules and article capacity directly.
 */
using System.Collections.Generic;
using System.Linq;
using TORVAVIA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A saved party loaded onto the world map as the title's load does: the summoner, a warrior and an archer (evasion
	/// raised to its cap) in the battle team and a second archer outside it.
	/// </summary>
	public abstract class SavedPartyTest : GameTest
	{
		/// <summary>
		/// Later asserts rely on these values: the warrior's 2 job points, the second archer's 0
		/// points and equipped bow, eight spare swords, and one each of the usable items.
		/// </summary>
		const string Party = @"{""money"": 1000, ""started"": true, ""worstedCount"": 0, ""flags"": {}, ""playLog"": [], ""clearedChapters"": [0, 1001],
			""ghosts"": [
				{""id"": ""00000000-0000-0000-0000-000000000001"", ""shell"": 1, ""level"": 30, ""job"": ""サモナー"", ""name"": null, ""experience"": 0,
					""unlockAbilityPoints"": {""サモナー"": 5}, ""abilityLevelUppedCounts"": {""ファイア"": 0}, ""equipArticles"": [null, null, null], ""statusUppedCounts"": {}},
				{""id"": ""00000000-0000-0000-0000-000000000002"", ""shell"": 1001, ""level"": 30, ""job"": ""ウォリアー"", ""name"": ""Name.Male1"", ""experience"": 0,
					""unlockAbilityPoints"": {""ウォリアー"": 2}, ""abilityLevelUppedCounts"": {""強打"": 0}, ""equipArticles"": [""アイアンソード"", ""革鎧"", null], ""statusUppedCounts"": {}},
				{""id"": ""00000000-0000-0000-0000-000000000003"", ""shell"": 1005, ""level"": 20, ""job"": ""アーチャー"", ""name"": ""Name.Female1"", ""experience"": 0,
					""unlockAbilityPoints"": {""アーチャー"": 3}, ""abilityLevelUppedCounts"": {""狙撃"": 0}, ""equipArticles"": [null, null, null], ""statusUppedCounts"": {""8"": 50}},
				{""id"": ""00000000-0000-0000-0000-000000000004"", ""shell"": 1005, ""level"": 10, ""job"": ""アーチャー"", ""name"": ""Name.Female2"", ""experience"": 0,
					""unlockAbilityPoints"": {""アーチャー"": 0}, ""abilityLevelUppedCounts"": {""狙撃"": 0}, ""equipArticles"": [""狩人の弓"", null, null], ""statusUppedCounts"": {}}
			],
			""partyGhosts"": [""00000000-0000-0000-0000-000000000001"", ""00000000-0000-0000-0000-000000000002"", ""00000000-0000-0000-0000-000000000003"", ""00000000-0000-0000-0000-000000000004""],
			""summoner"": ""00000000-0000-0000-0000-000000000001"",
			""slaves"": [""00000000-0000-0000-0000-000000000002"", ""00000000-0000-0000-0000-000000000003"", null, null, null],
			""articleCounts"": {""薬草"": 5, ""カナリアの涙"": 1, ""UnlockAbilityPointUp"": 1, ""Music"": 1, ""帽子"": 1, ""アイアンシールド"": 1, ""アイアンソード"": 8}}";

		protected GameData Game => GameData.Instance;

		/// <summary>
		/// Clicks the button that shows this text (a list's row, among rows of one name), as the host's click does.
		/// </summary>
		protected string ClickText(string text)
		{
			// Only an active label inside a Button matches, so hidden copies of the text and plain
			// captions are skipped; among several matching rows, the first one found is taken.
			var label = Object.FindObjectsOfType<Text>().First(a => a.text == text && a.gameObject.activeInHierarchy && a.GetComponentInParent<Button>());
			var button = label.GetComponentInParent<Button>().gameObject;
			// Enter, down, up and click are sent in the order a real press produces them. One
			// engine step then lets the UI react before the screen is read.
			PointerInput.Enter(button);
			PointerInput.Down(button, Input.mousePosition);
			PointerInput.Up(button, Input.mousePosition);
			PointerInput.Click(button, Input.mousePosition);
			EngineLoop.Step();
			return Host.Program.Screen();
		}

		protected Ghost Ghost(string name) => Game.PartyGhosts.First(a => a.Name == name);

		/// <summary>
		/// Writes the party into save slot 0, and loads it from the title's list onto the world map.
		/// </summary>
		protected void StartMap()
		{
			// The party goes in as a string under gameData, the same shape the save writes.
			FileUtil.SaveJson("0.dat", new Dictionary<string, object> { { "gameData", Party }, { "headline", new Dictionary<string, object> { { "slaves", new List<object>() } } } });
			Start("Main", 4);
			// The first click passes the opening screen, Load lists the slots, and the first
			// listed item is loaded; the waits cover the scene changes.
			Run("click Screen", "wait 2", "click Load", "wait 0.1", "click SaveDataViewItem(Clone)", "wait 2");
			Assert.True(SceneManager.GetSceneByName("SelectStage").isLoaded);
		}

		/// <summary>
		/// Saves the game into slot 1 as the menu's save does and loads it back.
		/// </summary>
		protected void SaveAndLoad()
		{
			new SaveData(Game).Save(1);
			// Restart drops the running game, so the GameData that follows comes only from slot
			// 1's file.
			Restart();
			GameData.Create(SaveData.Load(1));
		}
	}

	public class PartyTest : SavedPartyTest
	{
		/// <summary>
		/// Path of the battle team view under the map menu, used to reach its slot buttons.
		/// </summary>
		const string Team = "SelectStage/UICanvas/Menu/BattleTeamView(Clone)";

		/// <summary>
		/// Opens the map menu's unit list and that unit's popup.
		/// </summary>
		string OpenGhostMenu(string name)
		{
			StartMap();
			Run("click MenuButton", "click GhostList");
			return ClickText(name);
		}

		[Fact]
		public void TheUnitListShowsThePartyByLevelAndOpensTheUnitPopup()
		{
			StartMap();
			var screen = Run("click MenuButton", "click GhostList");
			var names = new[] { "Unit.サモナー", "Name.Male1", "Name.Female1", "Name.Female2" };
			// Sorting the names by where they appear on screen must give the list back unchanged,
			// so the rows run from the level-30 units down to the level-10 archer.
			Assert.Equal(names, names.OrderBy(a => screen.IndexOf("Name \"" + a + "\"")));
			Assert.Contains("AP \"AP 2\"", screen);
			screen = ClickText("Name.Male1");
			Assert.Contains("GhostMenu(Clone)", screen);
			Assert.Contains("Status [button]", screen);
			Assert.Contains("Destroy [button off]", screen);
			Assert.Equal("Name.Male1", Object.FindObjectOfType<TORVAVIA.SelectStages.GhostMenu>().Ghost.Name);
		}

		[Fact]
		public void TheStatusWindowShowsTheUnitsStatsAbilitiesAndEquipmentUntilBack()
		{
			OpenGhostMenu("Name.Male1");
			var screen = Run("click Status");
			Assert.Contains("Name \"Name.Male1\"", screen);
			Assert.Contains("Job \"Job.ウォリアー\"", screen);
			// The expected HP is computed from the ghost rather than written as a number, so it
			// follows any change to the unit's level or gear.
			var status = Ghost("Name.Male1").ComputeUnitStatus(PartyType.Friend, 0).FinalStatus;
			Assert.Contains("HP \"" + status[StatusType.HP] + "\"", screen);
			Assert.Contains("Label \"Ability.強打\"", screen);
			Assert.Contains("Text \"Article.アイアンソード\"", screen);
			// The row of dashes is the warrior's empty third slot.
			Assert.Contains("Text \"--------\"", screen);
			screen = Run("click GhostStatusWindow(Clone)/Back", "wait 0.1");
			Assert.DoesNotContain("GhostStatusWindow", screen);
		}

		[Fact]
		public void EquippingPutsTheChosenArticleInTheSlotAndTheOldOneBackInStock()
		{
			OpenGhostMenu("Name.Male1");
			var screen = Run("click EquipArticle");
			Assert.Contains("Text \"Article.革鎧\"", screen);
			// The empty slot opens the list of articles that fit it, and the sword is left out of
			// that list although eight are in stock.
			screen = ClickText("--------");
			Assert.Contains("Name \"Article.帽子\"", screen);
			Assert.Contains("Name \"Article.アイアンシールド\"", screen);
			Assert.DoesNotContain("Name \"Article.アイアンソード\"", screen);
			// The hat fills the empty slot. The armour's slot is then opened and the shield
			// replaces the armour, so the armour returns to stock and the hat's count drops to 0.
			ClickText("Article.帽子");
			ClickText("Article.革鎧");
			ClickText("Article.アイアンシールド");
			var warrior = Ghost("Name.Male1");
			Assert.Equal(new[] { "アイアンソード", "アイアンシールド", "帽子" }, warrior.EquipArticles.Select(a => a.name));
			Assert.Equal(0, Game.ArticleCounts[Article.Load("帽子")]);
			Assert.Equal(1, Game.ArticleCounts[Article.Load("革鎧")]);
			SaveAndLoad();
			Assert.Equal(new[] { "アイアンソード", "アイアンシールド", "帽子" }, Ghost("Name.Male1").EquipArticles.Select(a => a.name));
		}

		[Fact]
		public void UnlockingSpendsThePointsAndLockingShowsTheTrialNotice()
		{
			OpenGhostMenu("Name.Male1");
			var screen = Run("click UnlockAbility");
			Assert.Contains("AP \"AP 2\"", screen);
			// No points are spent in the tree yet, so the unlock costs 1, as the cost check below
			// shows for a sum of 0, and AP falls from 2 to 1.
			screen = ClickText("Ability.強打2");
			Assert.Contains("ConfirmDialog(Clone)", screen);
			screen = Run("click SubmitButton", "wait 1");
			Assert.Contains("AP \"AP 1\"", screen);
			// The first unlock also shows the notice about locking and sets the flag that it was
			// explained.
			Assert.Contains("Message \"SelectStage.Menu.UnlockAbility.LockTips\"", screen);
			Assert.Equal(1, Ghost("Name.Male1").AbilityLevelUppedCounts[TORVAVIA.Ability.Load("強打")]);
			Assert.True(SystemData.ExplainedAbilityTree);
			Run("click SubmitButton");
			// Clicking the unlocked 強打2 again asks to lock it, which the demo refuses. 強打 is no
			// longer a tip of the tree, so it cannot be locked at all.
			Assert.Contains("Message \"Script.CantLockAbilityInDemo\"", ClickText("Ability.強打2"));
			Run("click Notice(Clone)");
			Assert.Contains("Message \"SelectStage.Menu.UnlockAbility.Can'tLock\"", ClickText("Ability.強打"));
			SaveAndLoad();
			Assert.Equal(1, Ghost("Name.Male1").UnlockAbilityPoints[Job.Load("ウォリアー")]);
		}

		[Fact]
		public void UnlockingWithoutEnoughPointsShowsTheLackNotice()
		{
			OpenGhostMenu("Name.Female2");
			Run("click UnlockAbility");
			// This archer has no points to spend, so the click only brings up the warning.
			var screen = ClickText("Ability.ヒール");
			Assert.Contains("Message \"SelectStage.Menu.UnlockAbility.LackWarning\"", screen);
			Assert.Equal(0, Ghost("Name.Female2").UnlockAbilityPoints[Job.Load("アーチャー")]);
		}

		[Fact]
		public void ChangeJobShowsTheTrialNotice()
		{
			OpenGhostMenu("Name.Male1");
			var screen = Run("click ChangeJob");
			Assert.Contains("Message \"Script.CantChangeJobInDemo\"", screen);
			Assert.Equal("ウォリアー", Ghost("Name.Male1").Job.name);
		}

		[Fact]
		public void DismissingRemovesTheUnitAndReturnsItsGear()
		{
			OpenGhostMenu("Name.Female2");
			// The second archer is outside the battle team and wears the only bow, so dismissing
			// her shortens the party to three and raises the bow's stock from none to one.
			var screen = Run("click Destroy", "click SubmitButton", "wait 0.1");
			Assert.DoesNotContain("Name.Female2", screen);
			Assert.Contains("Name \"Name.Female1\"", screen);
			Assert.Equal(3, Game.PartyGhosts.Count);
			Assert.Equal(1, Game.ArticleCounts[Article.Load("狩人の弓")]);
			SaveAndLoad();
			Assert.Equal(3, Game.PartyGhosts.Count);
		}

		[Fact]
		public void UsingItemsRaisesAStatusAddsAPointAndPlaysMusic()
		{
			StartMap();
			Run("click MenuButton", "click Article");
			ClickText("Article.カナリアの涙");
			// The first archer's status is already at its cap, so the item is refused and stays in
			// stock; once that message is closed, the warrior takes the item.
			var screen = ClickText("Name.Female1");
			Assert.Contains("Message \"これ以上回避を上げられません\"", screen);
			Run("click SubmitButton");
			ClickText("Name.Male1");
			screen = Run("click SubmitButton");
			Assert.Contains("Message \"回避がアップ！", screen);
			// That was the only one of its kind, so it drops out of the article list.
			screen = Run("click SubmitButton", "wait 0.1");
			Assert.DoesNotContain("Article.カナリアの涙", screen);
			Assert.Equal(1, Ghost("Name.Male1").GetStatusUppedCount(StatusType.回避));
			ClickText("Article.UnlockAbilityPointUp");
			ClickText("Name.Male1");
			// The point item raises the warrior's points for his job from 2 to 3; the two submits
			// confirm and then close the message.
			Run("click SubmitButton", "click SubmitButton", "wait 0.1");
			Assert.Equal(3, Ghost("Name.Male1").UnlockAbilityPoints[Job.Load("ウォリアー")]);
			// A track chosen from the music item plays only while its list is open; leaving the
			// list brings back the music that was playing before.
			var bgm = MusicManager.Instance.CurrentMusic;
			screen = ClickText("Article.Music");
			Assert.Contains("Title \"Track2\"", screen);
			ClickText("Track2");
			Assert.Equal("Track2", MusicManager.Instance.CurrentMusic.name);
			Run("click MusicList(Clone)/Back");
			Assert.Same(bgm, MusicManager.Instance.CurrentMusic);
			SaveAndLoad();
			Assert.Equal(1, Ghost("Name.Male1").GetStatusUppedCount(StatusType.回避));
			Assert.Equal(0, Game.ArticleCounts[Article.Load("UnlockAbilityPointUp")]);
		}

		[Fact]
		public void TheBattleTeamFillsAnEmptySlotAndSwapsNeighbours()
		{
			StartMap();
			var screen = Run("click MenuButton", "click BattleTeam");
			Assert.Contains("Name \"Name.Male1\"", screen);
			// Slot3 is the first empty team slot, since the team holds the warrior and the first
			// archer; its list leaves out the first archer, who is already a member.
			screen = Run("click " + Team + "/Slot3/Button");
			Assert.DoesNotContain("Name \"Name.Female1\"", screen.Substring(screen.IndexOf("GhostList(Clone)")));
			ClickText("Name.Female2");
			// MoveUp swaps the new member with the one above, which gives warrior, second archer,
			// first archer.
			Run("click " + Team + "/Slot3/MoveUp");
			Assert.Equal(new[] { "Name.Male1", "Name.Female2", "Name.Female1", null, null }, Game.BattleSlaves.Select(a => a == null ? null : a.Name));
			SaveAndLoad();
			Assert.Equal(new[] { "Name.Male1", "Name.Female2", "Name.Female1", null, null }, Game.BattleSlaves.Select(a => a == null ? null : a.Name));
		}

		[Fact]
		public void CreateUnitShowsTheTrialNotice()
		{
			StartMap();
			var screen = Run("click MenuButton", "click CreateSlave");
			Assert.Contains("Message \"Script.CantCreateUnitInDemo\"", screen);
			Assert.Equal(4, Game.PartyGhosts.Count);
		}

		[Fact]
		public void AbilityTreeNodesAreUnlockableOnlyAfterTheirRequirementsAndLockableOnlyAtTheTips()
		{
			// The warrior's tree is read straight from resources with no game loaded; node 0 holds
			// 強打, and node 1 needs it first.
			var sheet = Resources.Load<TORVAVIA.AbilityTreeSheet>("Generated/AbilityTree/ウォリアー");
			var 強打 = sheet.Nodes[0].Ability;
			var states = new List<TORVAVIA.AbilityTreeSheet.NodeState>();
			// Three cases: 強打 absent from the counts, at level 0, and at level 1; the two node
			// states of each case are appended in turn.
			foreach (var level in new int?[] { null, 0, 1 })
			{
				var counts = new Dictionary<TORVAVIA.Ability, int>();
				if (level.HasValue) counts[強打] = level.Value;
				sheet.ComputeUnlockableAbilities(counts, new List<TORVAVIA.Ability>(), out var map);
				states.AddRange(sheet.Nodes.Select(a => map[a]));
			}
			// Absent: only the root can be unlocked. At level 0, the root is unlocked and
			// lockable, and node 1 opens. At level 1, node 1 is the unlocked tip, so the root can
			// no longer be locked.
			Assert.Equal(new[] { "Unlockable", "NotUnlockable", "UnlockedAndLockable", "Unlockable", "UnlockedAndNotLockable", "UnlockedAndLockable" },
				states.Select(a => a.ToString()));
		}

		[Fact]
		public void AnUnlockCostsTwoLessUnderFiveOneLessUnderTenThenInFull()
		{
			var nodes = Resources.Load<TORVAVIA.AbilityTreeSheet>("Generated/AbilityTree/ウォリアー").Nodes;
			// The cost of node 1 depends on the sum already in the tree, given here as 強打's count:
			// sums 0 and 3 cost 1, 4 and 8 cost 2, and 9 costs 3, so the steps fall between 3 and
			// 4 and between 8 and 9.
			var costs = new[] { 0, 3, 4, 8, 9 }.Select(sum => nodes[1].GetCost(new Dictionary<TORVAVIA.Ability, int> { { nodes[0].Ability, sum } }));
			Assert.Equal(new[] { 1, 1, 2, 2, 3 }, costs);
		}

		[Fact]
		public void AnArticleGoesOnlyToAUserAndASlotTypeNoOtherSlotHolds()
		{
			StartMap();
			var warrior = Ghost("Name.Male1");
			var spear = (EquipableArticle)Article.Load("アイアンスピア");
			// The spear fits slot 0 but not slot 2, and the shield fits slot 2, so the slot type
			// decides. The bow fails in the shield's slot, and the robe fits the summoner but not
			// an archer, so the user decides too.
			Assert.False(warrior.IsChangeableEquipment(spear, 2));
			Assert.True(warrior.IsChangeableEquipment(spear, 0));
			Assert.True(warrior.IsChangeableEquipment((EquipableArticle)Article.Load("アイアンシールド"), 2));
			Assert.False(warrior.IsChangeableEquipment((EquipableArticle)Article.Load("狩人の弓"), 2));
			var robe = (EquipableArticle)Article.Load("道士のローブ");
			Assert.True(Game.Summoner.IsChangeableEquipment(robe, 0));
			Assert.False(Ghost("Name.Female1").IsChangeableEquipment(robe, 0));
		}

		[Fact]
		public void AddingAnArticleStopsAtItsCapacityCountingEquippedCopies()
		{
			StartMap();
			var sword = Article.Load("アイアンソード");
			// Hats start with 1 in stock and none equipped, and adding 20 stops at 9. Swords start
			// with 8 in stock plus 1 equipped, which already makes 9, so adding 5 leaves the stock
			// at 8.
			Game.AddArticle(sword, 5);
			Assert.Equal(8, Game.ArticleCounts[sword]);
			Game.AddArticle(Article.Load("帽子"), 20);
			Assert.Equal(9, Game.ArticleCounts[Article.Load("帽子")]);
		}
	}
}
