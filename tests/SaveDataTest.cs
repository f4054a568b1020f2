/*
 * Builds a slot 0 save file by hand, in the same shape the game writes. It then loads that file,
 * changes money and stock, saves to slot 3, and checks after a restart that the party, gear,
 * points and articles all come back. A second check writes the config and reads it back after a
 * restart. Fields left untouched keep their earlier value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using TORVAVIA;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Saves and the kept config, through SaveData, GameData and SystemData.
	/// </summary>
	public class SaveDataTest : GameTest
	{
		static readonly string SummonerId = Guid.NewGuid().ToString();
		static readonly string WarriorId = Guid.NewGuid().ToString();
		static readonly string ArcherId = Guid.NewGuid().ToString();

		/// <summary>
		/// A saved game as slot 0's file holds it: the summoner and two slaves of the base party data.
		/// </summary>
		void WriteSave()
		{
			var gameData = new Dictionary<string, object>
			{
				{ "money", 1234 },
				{ "started", true },
				{ "worstedCount", 0 },
				{ "ghosts", new List<object> {
					Ghost(SummonerId, ShellType.サモナー, 30, "サモナー", null, "ファイア", new object[] { null, null, null }),
					Ghost(WarriorId, ShellType.ウォリアーA, 12, "ウォリアー", "Name.Male1", "強打", new object[] { "アイアンソード", "革鎧", null }),
					Ghost(ArcherId, ShellType.アーチャーA, 10, "アーチャー", "Name.Female1", "狙撃", new object[] { null, null, null }) } },
				{ "partyGhosts", new List<object> { SummonerId, WarriorId, ArcherId } },
				{ "summoner", SummonerId },
				{ "slaves", new List<object> { WarriorId, ArcherId, null, null, null } },
				{ "articleCounts", new Dictionary<string, object> { { "薬草", 5 }, { "竜の血", 1 } } },
				{ "playLog", new List<object> { "Log" } },
			};
			var save = new Dictionary<string, object>
			{
				{ "gameData", Json.Serialize(gameData) },
				{ "headline", new Dictionary<string, object> { { "playTime", 60.0 }, { "slaves", new List<object> { "ウォリアーA", "アーチャーA" } } } },
			};
			FileUtil.SaveJson("0.dat", save);
		}

		static Dictionary<string, object> Ghost(string id, ShellType shell, int level, string job, string name, string ability, object[] equipArticles)
		{
			return new Dictionary<string, object>
			{
				{ "id", id }, { "shell", (int)shell }, { "level", level }, { "job", job }, { "name", name }, { "experience", 0 },
				{ "unlockAbilityPoints", new Dictionary<string, object> { { job, 3 } } },
				{ "abilityLevelUppedCounts", new Dictionary<string, object> { { ability, 0 } } },
				{ "equipArticles", equipArticles.ToList() },
				{ "statusUppedCounts", new Dictionary<string, object>() },
			};
		}

		[Fact]
		public void AGameSavedToASlotLoadsBackWithItsPartyMoneyAndArticles()
		{
			WriteSave();
			var game = GameData.Create(SaveData.Load(0));
			// Spending 234 brings the money to 1000, and two more herbs take the stock from 5 to
			// 7; both must hold in slot 3 after the restart.
			game.Money -= 234;
			game.AddArticle(Article.Load("薬草"), 2);
			new SaveData(game).Save(3);

			Restart();
			var slot = SaveData.Load(3);
			Assert.Equal(new[] { ShellType.ウォリアーA, ShellType.アーチャーA }, slot.BattleMembers);
			var loaded = GameData.Create(slot);
			Assert.Equal(1000, loaded.Money);
			Assert.Equal(new[] { SummonerId, WarriorId, ArcherId }, loaded.PartyGhosts.Select(a => a.Id.ToString()));
			// The summoner must be the very object in the party list, not a second copy made from
			// the same id.
			Assert.Same(loaded.PartyGhosts[0], loaded.Summoner);
			Assert.Equal(new[] { "Name.Male1", "Name.Female1" }, loaded.BattleSlaves.Take(2).Select(a => a.Name));
			var warrior = loaded.PartyGhosts[1];
			Assert.Equal(12, warrior.Level);
			Assert.Equal("ウォリアー", warrior.Job.name);
			Assert.Equal(new[] { "アイアンソード", "革鎧", null }, warrior.EquipArticles.Select(a => a ? a.name : null));
			Assert.Equal(new[] { "強打" }, warrior.AbilityLevelUppedCounts.Keys.Select(a => a.name));
			Assert.Equal(3, warrior.UnlockAbilityPoints[warrior.Job]);
			Assert.Equal(7, loaded.ArticleCounts[Article.Load("薬草")]);
			Assert.Equal(1, loaded.ArticleCounts[Article.Load("竜の血")]);
			var abilities = warrior.ComputeUnitStatus(PartyType.Friend, 0).Abilities.Select(a => a.name);
			// Besides the one ability in the save, the status brings three more that have no entry
			// there; the names are sorted because their order is not checked.
			Assert.Equal(new[] { "強打", "待機", "攻撃", "移動" }, abilities.OrderBy(a => a));
			// The captured log must stay empty through the whole load.
			Assert.Equal("", log.ToString());
		}

		[Fact]
		public void TheConfigIsKeptAndReadBack()
		{
			SystemData.Config.bgmVolume = 0.25f;
			SystemData.Config.language = "eng";
			SystemData.SaveConfig();

			Restart();
			Assert.Equal(0.25f, SystemData.Config.bgmVolume);
			// The sound volume was never changed, so it reads back with its untouched value.
			Assert.Equal(0.5f, SystemData.Config.soundVolume);
			Assert.Equal("eng", SystemData.Config.language);
		}
	}
}
