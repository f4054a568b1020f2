/*
 * BossBattleTest writes a fixed three-unit save through GameTest, loads it from the title and
 * opens the boss point, then offers helpers that step the engine frame by frame, pass friends'
 * turns and read the battle log. EnemyTest's facts either drive the UI with Run commands and Cell
 * screen positions, or hand a battle step's coroutine to Play and check unit state afterwards.
 * Each EnemyTest fact calls Begin first, whose seeded Random makes AI moves repeat between runs.
 * RunUntil and CommandTurnOf detect a friend's turn by the ability window being active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORVAVIA;
using TORVAVIA.Battles;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The boss stage (Stages/BossBattle) started from its map point 2-3, with a saved party of the base data (summoner,
	/// warrior, archer) whose summoner holds 召喚 and ホーリー.
	/// </summary>
	public abstract class BossBattleTest : GameTest
	{
		/// <summary>
		/// The GUIDs are made once per process; the same strings link each ghost to partyGhosts,
		/// summoner and slaves in the save.
		/// </summary>
		static readonly string SummonerId = Guid.NewGuid().ToString();
		static readonly string WarriorId = Guid.NewGuid().ToString();
		static readonly string ArcherId = Guid.NewGuid().ToString();

		/// <summary>
		/// Loads a saved party at level 5 that has cleared 2-1 from the title, picks the point 2-3 on the map, then runs
		/// the battle's opening.
		/// </summary>
		protected void StartBattle()
		{
			// All three ghosts share this level, which is also the level that later
			// reward-experience checks assume.
			const int level = 5;
			// The keys follow a save's JSON; slaves has five entries with only the warrior and
			// archer filled, so BattleSlaves[0] is the warrior.
			var gameData = new Dictionary<string, object>
			{
				{ "money", 1000 }, { "started", true }, { "worstedCount", 0 }, { "playLog", new List<object>() },
				{ "clearedChapters", new List<object> { (int)ChapterType.Stage1_1, (int)ChapterType.Stage2_1 } },
				{ "ghosts", new List<object> { Ghost(SummonerId, ShellType.サモナー, level, "サモナー", "召喚", "ホーリー"),
					Ghost(WarriorId, ShellType.ウォリアーA, level, "ウォリアー", "強打"), Ghost(ArcherId, ShellType.アーチャーA, level, "アーチャー", "狙撃") } },
				{ "partyGhosts", new List<object> { SummonerId, WarriorId, ArcherId } },
				{ "summoner", SummonerId },
				{ "slaves", new List<object> { WarriorId, ArcherId, null, null, null } },
			};
			LoadBasePartyFromTitle(gameData);
			// Picks point 2-3 on the world map, then confirms through the drag area and Submit.
			Run("point Stage2_3", "click DragArea", "click Submit");
			// Twenty seconds of game time cover the battle's opening before any test acts.
			EngineLoop.RunSeconds(20);
		}

		/// <summary>
		/// Starts the boss stage with a seeded Random and closes its goal notice.
		/// </summary>
		protected void Begin()
		{
			// Seeding Unity's Random before the battle starts gives the same AI choices each run,
			// which exact checks such as the boss staying at x 13 rely on.
			UnityEngine.Random.InitState(1);
			StartBattle();
			Run("click Notice(Clone)");
		}

		/// <summary>
		/// Runs frames until the condition holds, passing each friend's command turn with its Wait button.
		/// </summary>
		protected void RunUntil(Func<bool> condition, float seconds = 120, bool passOthers = true)
		{
			// t counts game time in 1/60 s steps; the condition is tested before each frame, so a
			// condition already true runs no frames.
			for (float t = 0; !condition(); t += 1 / 60f)
			{
				// The limit is in game seconds: the default 120 allows 7200 frames.
				Assert.True(t < seconds, "timed out");
				// An active ability window means a friend awaits a command; Wait ends that turn so
				// time and the AI go on. Play passes false, so no turn is skipped while a
				// coroutine runs.
				if (passOthers && Battle.SelectAbilityWindow.gameObject.activeInHierarchy) Run("click Wait");
				EngineLoop.RunSeconds(1 / 60f);
			}
		}

		/// <summary>
		/// Runs until the unit of that shell has its command turn, passing the other friends' turns.
		/// </summary>
		protected void CommandTurnOf(ShellType shell)
		{
			// Because RunUntil tests its condition before clicking Wait, the wanted unit's turn
			// stops the loop and is not passed; other friends' turns are.
			RunUntil(() => Battle.SelectAbilityWindow.gameObject.activeInHierarchy
				&& Host.Program.Find("Battle/BattleUI/SystemUI/UnitSummaryWindow/UnitWindow/Name").GetComponent<UnityEngine.UI.Text>().text == "Unit." + shell,
				passOthers: true);
		}

		/// <summary>
		/// Whether the battle's log tells that the unit of that shell used that ability.
		/// </summary>
		protected static bool Used(ShellType shell, string ability)
		{
			// Log lines start with the actor's name followed by の, and the ability's name sits
			// between > and <, so a name that merely begins with the asked one does not match.
			return Battle.Log.GetText().Split('\n').Any(a => a.StartsWith("Unit." + shell + "の") && a.Contains(">Ability." + ability + "<"));
		}

		/// <summary>
		/// The screen position of a cell, for the host's click on the field.
		/// </summary>
		protected static string Cell(int x, int y)
		{
			// The cell's world position is projected through the main camera into pixels; only x
			// and y are kept.
			var p = Camera.main.WorldToScreenPoint(StageUtil.GetCellPosition(x, y));
			// The "x y" form is what "click Field" takes after it.
			return p.x + " " + p.y;
		}

		/// <summary>
		/// Runs one of the battle's coroutines to its end, clicking the reward view it may show.
		/// </summary>
		protected void Play(System.Collections.IEnumerator routine)
		{
			var done = false;
			// The completion callback is the only signal that the routine ended.
			TaskManager.Instance.StartCoroutine(routine, () => done = true);
			// Ten seconds, with friends' turns left alone; any RewardView shown meanwhile is
			// clicked so that a routine waiting on it can end.
			RunUntil(() =>
			{
				if (UnityEngine.Object.FindObjectOfType<RewardView>()) Run("click RewardView(Clone)");
				return done;
			}, 10, false);
		}

		protected static TORVAVIA.Battle Battle => TORVAVIA.Battle.Instance;

		/// <summary>
		/// Returns null while no unit of that shell exists, which RunUntil conditions test for.
		/// </summary>
		protected static Unit Find(ShellType shell) => Battle.FindUnit(shell);
	}

	/// <summary>
	/// The enemy side and the end of a battle (issue 16), on the boss stage.
	/// </summary>
	public class EnemyTest : BossBattleTest
	{
		[Fact]
		public void TheSummonerSummonsIntoAChosenCell()
		{
			Begin();
			CommandTurnOf(ShellType.サモナー);
			// The one-second wait lets the ability window settle before 召喚 is chosen.
			Run("wait 1", "click Ability.召喚");
			Run("click Field " + Cell(8, 1), "wait 3");
			// The unit is looked up at the clicked cell, so a zombie placed anywhere else fails
			// the test.
			var zombie = Battle.FindUnit(8, 1);
			Assert.Equal(ShellType.ゾンビ, zombie.Ghost.Shell.ShellType);
			Assert.Equal(PartyType.Friend, zombie.Party);
			Assert.Equal(Find(ShellType.サモナー), zombie.Owner);
		}

		[Fact]
		public void TheAITurnMovesTowardTheFoesAndAttacks()
		{
			Begin();
			var goblin = Find(ShellType.ゴブリン);
			RunUntil(() => Used(ShellType.ゴブリン, "攻撃"));
			// After its attack the goblin is expected to stand left of x 10.
			Assert.True(goblin.position.x < 10);
			Assert.Contains(Battle.AllUnits, a => a.Party == PartyType.Friend && a.DamageCount > 0);
		}

		[Fact]
		public void TheAIPrefersItsSummonsScoreToAWeakAttackAndItsOwnCellOnATie()
		{
			Begin();
			var boss = Find(ShellType.ネクロマンサー);
			RunUntil(() => Find(ShellType.ゾンビ) != null);
			// When the zombie appears the boss is still at x 13, so it summoned without moving.
			Assert.Equal(13, boss.position.x);
			RunUntil(() => Used(ShellType.ネクロマンサー, "ファイア"));
			var log = Battle.Log.GetText();
			// The summon line must come before the boss's first ability line; the log is passed as
			// the failure message.
			Assert.True(log.IndexOf("Unit.ネクロマンサーはUnit.ゾンビを呼び出した") < log.IndexOf("Unit.ネクロマンサーの<"), log);
		}

		[Fact]
		public void AnAttackedGoblinCountersItsAttacker()
		{
			Begin();
			var goblin = Find(ShellType.ゴブリン);
			var archer = Find(ShellType.アーチャーA);
			// Each round takes the archer's next turn; while the goblin is more than four columns
			// to its right, the archer waits.
			for (CommandTurnOf(ShellType.アーチャーA); goblin.position.x - archer.position.x > 4; CommandTurnOf(ShellType.アーチャーA))
			{
				Run("wait 1", "click Wait");
			}
			// 射撃 is chosen only once the goblin is within that x distance.
			Run("wait 1", "click Ability.射撃");
			Run("click Field " + Cell(goblin.position.x, goblin.position.y), "wait 5");
			Assert.True(Used(ShellType.ゴブリン, "反撃"));
			Assert.True(archer.DamageCount > 0);
		}

		[Fact]
		public void ACounterGuardsHalfTheHitAndAnswersIt()
		{
			Begin();
			var goblin = Find(ShellType.ゴブリン);
			var archer = Find(ShellType.アーチャーA);
			// Building the action fixes its outcome in engageResult before anything runs.
			var action = new EngageAction(archer, (EngageAbility)Ability.Load("射撃"), goblin.position);
			var builder = action.engageExpectation.builders[goblin];
			// The counter halves the hit with integer division: a MinValue of 7 is expected to
			// land as 3.
			Assert.Equal(builder.MinValue / 2, action.engageResult.damages[goblin][0].Value);
			Assert.Equal("反撃", action.engageResult.counters[goblin].name);
			// Only executing the batch applies the damage and the counter to the units.
			Play(new ActionBatchProcessor(action).Execute());
			Assert.True(archer.DamageCount > 0);
		}

		[Fact]
		public void AnAllyInRangeCoversAnAttackOnItsFoe()
		{
			Begin();
			var summoner = Find(ShellType.サモナー);
			// The goblin's attack on the summoner runs as a whole batch, so reactions from other
			// units are played too.
			Play(new ActionBatchProcessor(new EngageAction(Find(ShellType.ゴブリン), (EngageAbility)Ability.Load("攻撃"), summoner.position)).Execute());
			var lines = Battle.Log.GetText().Split('\n');
			var cover = Array.FindIndex(lines, a => a.StartsWith("Unit.ホブゴブリンの") && a.Contains(">Ability.援護射撃<"));
			// FindIndex gives -1 when no line matches; requiring more than 0 also rules out the
			// first line.
			Assert.True(cover > 0);
			// The line after the cover names its target indented by four spaces.
			Assert.StartsWith("    Unit.サモナーは ", lines[cover + 1]);
		}

		[Fact]
		public void AHitHobgoblinHealsItselfByItsReaction()
		{
			Begin();
			var hobgoblin = Find(ShellType.ホブゴブリン);
			var archer = Find(ShellType.アーチャーA);
			// Math.Abs here lets the hobgoblin stand on either side of the archer.
			for (CommandTurnOf(ShellType.アーチャーA); Math.Abs(hobgoblin.position.x - archer.position.x) > 4; CommandTurnOf(ShellType.アーチャーA))
			{
				Run("wait 1", "click Wait");
			}
			Run("wait 1", "click Ability.射撃");
			Run("click Field " + Cell(hobgoblin.position.x, hobgoblin.position.y), "wait 5");
			var reaction = (EngageAbility)Ability.Load("自己回復");
			// The heal is read from the same builder the battle uses; the logged amount must equal
			// its MinValue.
			var heal = EngageExpectation.Create(new UnitAttackStatus(hobgoblin, reaction), new List<Unit> { hobgoblin }).builders[hobgoblin].MinValue;
			var lines = Battle.Log.GetText().Split('\n');
			var index = Array.FindIndex(lines, a => a.StartsWith("Unit.ホブゴブリンの") && a.Contains(">Ability.自己回復<"));
			Assert.True(index > 0);
			Assert.Equal("    Unit.ホブゴブリンは " + heal + " 回復", lines[index + 1]);
		}

		[Fact]
		public void AUnitThatWaitsOnAFireCellLosesAFifthOfItsHP()
		{
			Begin();
			var summoner = Find(ShellType.サモナー);
			CommandTurnOf(ShellType.サモナー);
			// HP is read at the start of the summoner's turn, before Wait ends it on its cell.
			var hp = summoner.HP;
			Run("wait 1", "click Wait", "wait 3");
			// The loss is a fifth of max HP, not of current HP: with max 53 it is 10.
			Assert.Equal(hp - summoner.ComputeStatus().FinalStatus[StatusType.HP] / 5, summoner.HP);
		}

		[Fact]
		public void CellsBurnAFifthOfHPHealATenthAndGiveAThirdOfMP()
		{
			Begin();
			var summoner = Find(ShellType.サモナー);
			var warrior = Find(ShellType.ウォリアーA);
			var archer = Find(ShellType.アーチャーA);
			var maxHP = summoner.ComputeStatus().FinalStatus[StatusType.HP];
			Play(CellEffect.TryExecuteDamageCoroutine(summoner));
			// The summoner is expected at full HP here, so a max of 53 leaves 43.
			Assert.Equal(maxHP - maxHP / 5, summoner.HP);

			// Damage first leaves room for the heal to show.
			warrior.ExecuteDamage(50);
			var hp = warrior.HP;
			Play(CellEffect.TryExecuteHealCoroutine(warrior));
			Assert.Equal(hp + warrior.ComputeStatus().FinalStatus[StatusType.HP] / 10, warrior.HP);

			// With MP at 0, the third of max MP is the whole result.
			archer.MPCount = 0;
			Play(CellEffect.TryExecuteHealCoroutine(archer));
			Assert.Equal(archer.ComputeStatus().FinalStatus[StatusType.MP] / 3, archer.MPCount);
		}

		[Fact]
		public void PoisonTakesAThirdOfHPAndRegenerationGivesATenthOfMaxHP()
		{
			Begin();
			var goblin = Find(ShellType.ゴブリン);
			goblin.stateManager.Append(Resources.Load<DurableState>("Generated/State/毒"), false);
			var hp = goblin.HP;
			Play(PoisonDamage.TryExecuteCoroutine(goblin));
			// Poison takes a third of current HP with integer division: 40 becomes 27.
			Assert.Equal(hp - hp / 3, goblin.HP);

			var slime = Battle.CreateGuestUnit(PartyType.Enemy, 15, 1, ShellType.スライム.Load(), 5, -90f);
			slime.ExecuteDamage(30);
			hp = slime.HP;
			Play(Regenerate.TryExecuteCoroutine(slime));
			// At least 1 HP is given: a max HP of 8 gives 8/10 = 0, raised to 1.
			Assert.Equal(hp + Math.Max(1, slime.ComputeStatus().FinalStatus[StatusType.HP] / 10), slime.HP);
		}

		[Fact]
		public void AfterThreeDyingTurnsAnUndeadRisesWithHalfItsHPAndOthersFall()
		{
			Begin();
			var zombie = Battle.CreateGuestUnit(PartyType.Enemy, 15, 1, ShellType.ゾンビ.Load(), 5, -90f);
			var goblin = Find(ShellType.ゴブリン);
			foreach (var unit in new[] { zombie, goblin })
			{
				// Dropping HP to zero puts the unit into the dying state that the turn count
				// applies to.
				unit.ExecuteDamage(unit.HP);
				unit.DyingTurnCount = 2;
				// At two dying turns nothing happens and false is returned.
				Assert.False(ProcessDyingTurn.TryExecuteCoroutine(unit, out _));
				unit.DyingTurnCount = 3;
				System.Collections.IEnumerator process;
				// At three, true is returned; the coroutine may be null, so it is played only when
				// given.
				Assert.True(ProcessDyingTurn.TryExecuteCoroutine(unit, out process));
				if (process != null) Play(process);
			}
			Assert.False(zombie.Dying);
			Assert.Equal(zombie.ComputeStatus().FinalStatus[StatusType.HP] / 2, zombie.HP);
			Assert.True(goblin.ShouldDestroy);
		}

		[Fact]
		public void ATreasureGivesItsLootAndASoulCrystalRestoresHPAndMP()
		{
			Begin();
			var summoner = Find(ShellType.サモナー);
			var herb = Article.Load("薬草");
			Battle.TreasureManager.TryAdd(summoner.position, new List<Article> { herb }, 100);
			Play(DetectTreasure.TryExecuteCoroutine(summoner));
			Assert.Equal(100, Battle.DroppedMoney);
			Assert.Equal(new[] { herb }, Battle.DroppedArticles);

			var warrior = Find(ShellType.ウォリアーA);
			Battle.SoulManager.TryAdd(warrior.position);
			warrior.ExecuteDamage(50);
			warrior.MPCount = 0;
			Play(DetectSoul.TryExecuteCoroutine(warrior));
			Assert.Equal(0, warrior.DamageCount);
			Assert.Equal(warrior.ComputeStatus().FinalStatus[StatusType.MP], warrior.MPCount);
		}

		[Fact]
		public void ExperienceGoesToTheActorAndHalfOfItToTheOtherFriends()
		{
			Begin();
			var goblin = Find(ShellType.ゴブリン);
			var archer = Find(ShellType.アーチャーA);
			var warrior = Find(ShellType.ウォリアーA);
			// With 95 experience plus the goblin's 10, the archer reaches 105: level 6 with 5
			// left, so 100 per level here.
			archer.Ghost.Experience = 95;
			var exp = goblin.GetRewardExperience(5);
			goblin.ExecuteDamage(goblin.HP);
			// The archer is passed as the actor, which gets the full share; the other friends get
			// half.
			Play(CheckDestroy.ExecuteCoroutine(archer, Battle.AllUnits));
			Assert.Equal(10, exp);
			Assert.Equal(6, archer.Ghost.Level);
			Assert.Equal(5, archer.Ghost.Experience);
			Assert.Equal(exp / 2, warrior.Ghost.Experience);
			Assert.DoesNotContain(goblin, Battle.AllUnits);
		}

		[Fact]
		public void ADefeatedEnemyGivesExperienceAndLeavesItsLoot()
		{
			Begin();
			var goblin = Find(ShellType.ゴブリン);
			var archer = Find(ShellType.アーチャーA);
			for (CommandTurnOf(ShellType.アーチャーA); goblin.position.x - archer.position.x > 4; CommandTurnOf(ShellType.アーチャーA))
			{
				Run("wait 1", "click Wait");
			}
			// One HP is left so that the archer's shot defeats the goblin.
			goblin.ExecuteDamage(goblin.HP - 1);
			Run("wait 1", "click Ability.射撃");
			var cell = goblin.position;
			Assert.Contains("Script.BossBattle.Defeat.0", Run("click Field " + Cell(cell.x, cell.y), "wait 5"));
			Assert.Contains("exp : 10", Run("click TalkSystem", "wait 3"));
			Assert.Equal(10, archer.Ghost.Experience);
			Assert.DoesNotContain(goblin, Battle.AllUnits);
			// TryDig at the goblin's last cell must find the loot it left.
			Assert.NotNull(Battle.TreasureManager.TryDig(cell.x, cell.y));
		}

		[Fact]
		public void DefeatingTheBossWinsTheBattleWithItsRewards()
		{
			Begin();
			CommandTurnOf(ShellType.アーチャーA);
			var boss = Find(ShellType.ネクロマンサー);
			// The boss falls while the archer's turn waits; ending the turn with Wait lets the
			// battle see it.
			boss.ExecuteDamage(boss.HP);
			Assert.Contains("exp : 25", Run("wait 1", "click Wait", "wait 5"));
			Assert.Contains("Over [button]", Run("click RewardView(Clone)", "wait 3"));
			// The save's 1000 plus the 300 reward.
			Assert.Equal(1300, GameData.Instance.Money);
			Assert.Contains("300G", Run("wait 3", "click Over", "wait 1"));
			Run("click ClearRewardView(Clone)");
			// The stage counts as won only once Stage2_3 is recorded among the cleared chapters.
			RunUntil(() => GameData.Instance.ClearedChapters.Contains(ChapterType.Stage2_3), 30, false);
		}

		[Fact]
		public void ReinforcementsAppearAndADefeatSpeaksItsLine()
		{
			Begin();
			// Up to 300 seconds are allowed, since reinforcements come later in the battle.
			RunUntil(() => Find(ShellType.スライム) != null, 300);
			// The slime must appear inside the cells tagged E4.
			Assert.Contains(Find(ShellType.スライム).position, Battle.BattleField.Tags["E4"]);
			Assert.True(Battle.Time > 4);

			var goblin = Find(ShellType.ゴブリン);
			goblin.ExecuteDamage(goblin.HP);
			// The screen is read each frame until the goblin's defeat line shows.
			RunUntil(() => Run("screen").Contains("Script.BossBattle.Defeat.0"));
		}

		[Fact]
		public void AutoModePlaysTheFriendsUntilTheBossFallsAndThePointIsCleared()
		{
			Begin();
			CommandTurnOf(ShellType.アーチャーA);
			// Auto mode is switched on from the system menu and confirmed.
			Run("wait 1", "click SystemMenu", "click Auto", "click SubmitButton");
			// The player still reads the talks, the tips and the ending.
			for (var t = 0; SceneManager.GetSceneByName("Battle").isLoaded; t++)
			{
				Assert.True(t < 1800, "timed out");
				var screen = Run("wait 0.5");
				foreach (var name in new[] { "TalkSystem", "SubmitButton", "Over", "ClearRewardView(Clone)" })
				{
					// Only these buttons are pressed; everything else is left to auto mode.
					if (screen.Contains(name + " [button]")) Run("click " + name);
				}
			}
			Assert.Contains(ChapterType.Stage2_3, GameData.Instance.ClearedChapters);
		}
	}
}
