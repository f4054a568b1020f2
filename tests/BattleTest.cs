/*
 * Plays battles through command strings passed to Run, checking both the screen dump Run returns
 * and the live state of Battle.Instance, its units and the game data. Each test starts with
 * StartBattle, which seeds UnityEngine.Random with 1, builds a fixed party and enters a map point;
 * most then call Begin before giving commands. The cells, queue slots and unit names asserted
 * below rest on that seed and party. Cell turns field coordinates into screen positions for click,
 * point and drag commands. FellThePirate takes two tests to the end of the story battle.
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
	/// Battles started from a point on the map (BattleUtil with the point's stage prefab), played through the host's
	/// commands.
	/// </summary>
	public class BattleTest : GameTest
	{
		/// <summary>
		/// Generated once per test process, so every test in the class shares the same three ids.
		/// </summary>
		static readonly string SummonerId = Guid.NewGuid().ToString();
		static readonly string WarriorId = Guid.NewGuid().ToString();
		static readonly string ArcherId = Guid.NewGuid().ToString();

		/// <summary>
		/// Loads a saved party of the base data (summoner, warrior, archer) from the title, picks a point on the map and
		/// runs the battle's opening for that many seconds: the story battle 2-1 (Stages/Stage2_1) after 1-1 is cleared,
		/// or the free battle 2-1-1 (Stages/FreeBattle, whose opening ends at its goal's notice) after 2-1. A team of more
		/// than two fills the next slots with warriors. The commands given run on the map before the point is picked.
		/// </summary>
		void StartBattle(bool story, float seconds = 10, int team = 2, params string[] onMap)
		{
			// Seeded before anything else runs, so later UnityEngine.Random draws repeat from run
			// to run and the fixed cells and units asserted below hold.
			UnityEngine.Random.InitState(1);
			// A story start marks only 1-1 cleared, a free start also 2-1; each chapter goes in as
			// an int inside a List<object>.
			var cleared = story ? new List<object> { (int)ChapterType.Stage1_1 } : new List<object> { (int)ChapterType.Stage1_1, (int)ChapterType.Stage2_1 };
			var summoner = Ghost(SummonerId, ShellType.サモナー, 30, "サモナー", "ファイア", "ヒール");
			// Only the summoner gets unlockAbilityPoints, 2 under its サモナー entry.
			summoner["unlockAbilityPoints"] = new Dictionary<string, object> { { "サモナー", 2 } };
			var ghosts = new List<Dictionary<string, object>> { summoner,
				Ghost(WarriorId, ShellType.ウォリアーA, 30, "ウォリアー", "強打"), Ghost(ArcherId, ShellType.アーチャーA, 30, "アーチャー", "狙撃", "ヒール") };
			// team counts every ghost, but the fixed three are always there: the default 2 adds
			// none, and 5 adds three more warriors, six in all.
			for (var i = 2; i < team; i++) ghosts.Add(Ghost(Guid.NewGuid().ToString(), ShellType.ウォリアーA, 30, "ウォリアー"));
			// Ids keep ghost order, so the summoner's id comes first.
			var ids = ghosts.Select(a => a["id"]).ToList();
			// slaves always has five entries: the ids after the summoner, then nulls. With three
			// ghosts that is 2 ids and 3 nulls; above six ghosts the array size goes negative and
			// the constructor throws, so team must stay at most 6.
			var gameData = new Dictionary<string, object>
			{
				{ "money", 1000 }, { "started", true }, { "worstedCount", 0 }, { "playLog", new List<object>() }, { "clearedChapters", cleared },
				{ "ghosts", ghosts }, { "partyGhosts", ids }, { "summoner", SummonerId }, { "slaves", ids.Skip(1).Concat(new object[6 - ids.Count]).ToList() },
			};
			LoadBasePartyFromTitle(gameData);
			// Runs the onMap commands, for example UnlockSummon, while the map is still showing.
			Run(onMap);
			// The point name picks the map point; DragArea and Submit are clicked in that order
			// before the wait.
			Run("point " + (story ? "Stage2_1" : "Stage2_1_1"), "click DragArea", "click Submit", "wait " + seconds);
		}

		/// <summary>
		/// Closes the goal's notice: the first command turn opens.
		/// </summary>
		void Begin()
		{
			// The 3-second wait comes before any test reads Acting or clicks an Ability button.
			Run("click Notice(Clone)", "wait 3");
		}

		/// <summary>
		/// The screen position of a cell's centre, through the battle's camera.
		/// </summary>
		static string Cell(int x, int y)
		{
			// Reads Camera.main on each call, so the result follows the camera's current pan; z is
			// dropped and x and y are joined by a space to match the command syntax.
			var p = Camera.main.WorldToScreenPoint(StageUtil.GetCellPosition(x, y));
			return p.x + " " + p.y;
		}

		/// <summary>
		/// On the map: the summoner unlocks 召喚 in the party menu, and the menu closes.
		/// </summary>
		static readonly string[] UnlockSummon = { "click MenuButton", "click GhostList", "click Unit.サモナー", "click UnlockAbility", "click Ability.召喚",
			"click SubmitButton", "wait 1", "click SubmitButton", "click Back", "click Close" };

		/// <summary>
		/// Looked up on each access, so it always gives the current Battle instance.
		/// </summary>
		static TORVAVIA.Battle Battle => TORVAVIA.Battle.Instance;

		static Unit UnitAt(int x, int y) => Battle.FindUnit(x, y);

		/// <summary>
		/// The unit whose command window is open (its name in the unit window).
		/// </summary>
		static string Acting => Host.Program.Find("UnitWindow").transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text;

		[Fact]
		public void AFreePointHidesTheMapAndBuildsTheStagesFieldFromItsTiledMapWhereAFullTeamStandsOnLand()
		{
			// A team of 5 means six ghosts, which is why six friends are expected at x 6 down to
			// 1.
			StartBattle(false, 10, 5);
			Assert.False(SelectStage.Instance.gameObject.activeSelf);
			Assert.Equal("FreeBattle(Clone)", Battle.Stage.name);
			Assert.Equal((12, 5), (Battle.BattleField.Width, Battle.BattleField.Height));
			var cells = Battle.BattleField.Cells;
			// One cell of each kind near the middle of the field: wall, water, land, and a cell
			// whose move types include Air.
			Assert.True(cells[8, 1].IsWall && cells[9, 1].IsWater && cells[8, 2].IsLand && (cells[8, 3].MoveType & CellTypes.Air) != 0);
			// Single throws if a tag had no cell or more than one, so each of the four tags must
			// name exactly one cell.
			Assert.Equal(new[] { new Point2(6, 1), new Point2(9, 1), new Point2(8, 2), new Point2(3, 3) },
				new[] { "F1", "E1", "E2", "T1" }.Select(a => Battle.BattleField.Tags[a].Single()));
			Assert.NotNull(Battle.EyeTarget.Bounds);
			var friends = Battle.AllUnits.Where(a => a.Party == PartyType.Friend).Select(a => a.position).ToArray();
			Assert.Equal(new[] { 6, 5, 4, 3, 2, 1 }.Select(x => new Point2(x, 1)), friends);
			Assert.All(friends, a => Assert.True(cells[a.x, a.y].IsLand));
		}

		[Fact]
		public void AStoryPointDeploysBothSidesAroundItsTalkAndShowsTheGoal()
		{
			// Only 6 seconds pass, so the talk's first line is still on screen.
			StartBattle(true, 6);
			Assert.Contains("Script.Battle.Start.0", Run("screen"));
			// Eight clicks one second apart step through the opening talk before the deployment
			// checks.
			for (var i = 0; i < 8; i++) Run("wait 1", "click TalkSystem");
			var screen = Run("wait 8");
			// Line ends are normalized so the nested dump can be matched with \n.
			Assert.Contains("Notice(Clone) [button]\n  Message \"" + Battle.PurposeMessage + "\"", screen.Replace("\r", ""));
			// Friends stand in party order, summoner at x 6, then warrior and archer.
			Assert.Equal(new[] { ShellType.サモナー, ShellType.ウォリアーA, ShellType.アーチャーA }, new[] { UnitAt(6, 1), UnitAt(5, 1), UnitAt(4, 1) }.Select(a => a.Ghost.Shell.ShellType));
			var enemies = Battle.AllUnits.Where(a => a.Party == PartyType.Enemy).ToList();
			// Six enemies, listed in AllUnits order at x 15 down to 10.
			Assert.Equal(new[] { 15, 14, 13, 12, 11, 10 }, enemies.Select(a => a.position.x));
			Assert.Equal(36, UnitAt(15, 1).Ghost.Level);
			Begin();
			// Escape is off in this story battle, while the free battle shows it as a button.
			Assert.Contains("Escape [button off]", Run("click SystemMenu"));
		}

		/// <summary>
		/// Plays the story battle 2-1 through its opening talk, fells the pirate (its goal) on the first command turn and
		/// waits: the next turn's cycle speaks the pirate's line.
		/// </summary>
		string FellThePirate()
		{
			StartBattle(true, 6);
			for (var i = 0; i < 8; i++) Run("wait 1", "click TalkSystem");
			Run("wait 8");
			Begin();
			var pirate = Battle.FindUnit(ShellType.パイレーツ3);
			// Dealing the pirate's whole HP as damage removes it without an attack; waiting then
			// ends the acting unit's turn so the next cycle runs.
			pirate.ExecuteDamage(pirate.HP);
			return Run("click Ability.待機", "wait 3");
		}

		[Fact]
		public void InAutoModeEachLineOfTheOpeningTalkTypesOutFromItsStart()
		{
			StartBattle(true, 6);
			// ForceAuto makes the talk advance by itself; each EngineLoop.Step below then records
			// the message text once per frame.
			UnityEngine.Object.FindObjectOfType<TalkSystem>().ForceAuto = true;
			Run("click TalkSystem");
			var shown = new List<string>();
			for (var i = 0; i < 60; i++, EngineLoop.Step()) shown.Add(Host.Program.Find("Message").GetComponent<UnityEngine.UI.Text>().text);
			var next = shown.IndexOf("Script.Battle.Start.2");
			Assert.True(next > 0, string.Join(", ", shown));
			// Assert.StartsWith takes the prefix first, so this checks that the frame before the
			// full line showed a leading part of it, which means the line typed out from its
			// start. next > 0 above makes sure that frame exists.
			Assert.StartsWith(shown[next - 1], "Script.Battle.Start.2");
		}

		[Fact]
		public void FellingThePirateWinsTheStoryBattleAfterItsLine()
		{
			Assert.Contains("Message \"Script.Battle.Defeat.0\"", FellThePirate());
			Assert.Contains("Over [button]", Run("click TalkSystem", "wait 3"));
			// Clicking Over shows the rewards, which include Article.氷の剣.
			Assert.Contains("Article.氷の剣", Run("click Over", "wait 1"));
		}

		[Fact]
		public void AWonStoryBattlesDemoPlaysOnlyItsScriptWithoutUIThenGoesToTheTitle()
		{
			FellThePirate();
			// Goes on past the reward view to the script that plays after the win.
			var screen = Run("click TalkSystem", "wait 3", "click Over", "wait 1", "click ClearRewardView(Clone)", "wait 3");
			Assert.Contains("Message \"Script.Battle.After.0\"", screen);
			Assert.Contains("Sprite (宿屋娘)", screen);
			Assert.DoesNotContain("SystemUI", screen);
			Assert.DoesNotContain("UnitQueueWindow", screen);
			// Up to 20 one-second waits, clicking through any talk still on screen, until the
			// Title scene loads.
			for (var i = 0; i < 20 && !SceneManager.GetSceneByName("Title").isLoaded; i++)
			{
				if (Run("wait 1").Contains("TalkSystem")) Run("click TalkSystem");
			}
			Assert.True(SceneManager.GetSceneByName("Title").isLoaded);
		}

		[Fact]
		public void TheFastestUnitActsFirstAndTheQueueShowsWhoActsNext()
		{
			StartBattle(false);
			Begin();
			// Reads the sprite name of the icon in queue slot 0, 1 and so on.
			string Icon(int slot) => Host.Program.Find("Queue" + slot).transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name;
			// With this seed and party the archer acts first and the summoner follows it in the
			// queue.
			Assert.Equal("Unit.アーチャーA", Acting);
			Assert.Equal(new[] { "アーチャーA", "サモナー" }, new[] { Icon(0), Icon(1) });
			Run("click Ability.待機", "wait 3");
			Assert.Equal("Unit.サモナー", Acting);
		}

		[Fact]
		public void TheCommandWindowListsMoveAbilitiesAndWaitAndAMoveKeepsTheTurn()
		{
			StartBattle(false);
			Begin();
			var screen = Run("screen");
			// The dump lists 移動, then 射撃, then 狙撃, so their indexes must rise in that order.
			Assert.True(screen.IndexOf("Ability.移動") < screen.IndexOf("Ability.射撃") && screen.IndexOf("Ability.射撃") < screen.IndexOf("Ability.狙撃"));
			Assert.Contains("Wait [button]\n            Text \"Ability.待機\"", screen.Replace("\r", ""));
			Assert.Contains("Survey [button]", screen);
			Assert.Contains("MoveBack [button off]", screen);
			// After a move the same unit keeps the turn: 移動 and Survey turn off and MoveBack turns
			// on.
			screen = Run("click Ability.移動", "click Field " + Cell(7, 1), "wait 3");
			Assert.Equal("Unit.アーチャーA", Acting);
			Assert.Contains("[button off]\n                Text \"Ability.移動\"", screen.Replace("\r", ""));
			Assert.Contains("Survey [button off]", screen);
			Assert.Contains("MoveBack [button]", screen);
		}

		[Fact]
		public void AUnitMovesOnlyToACellInItsRangeAndMovesBack()
		{
			StartBattle(false);
			Begin();
			var archer = UnitAt(4, 1);
			// (11, 1) is out of the archer's range, so it stays at (4, 1) and the move guide stays
			// up.
			Run("click Ability.移動", "click Field " + Cell(11, 1), "wait 1");
			Assert.Equal(new Point2(4, 1), archer.position);
			Assert.Contains("Battle.SelectMovePosition.GuideMessage", Run("screen"));
			Run("click Field " + Cell(7, 1), "wait 3");
			Assert.Equal(new Point2(7, 1), archer.position);
			Run("click MoveBack", "wait 1");
			Assert.Equal(new Point2(4, 1), archer.position);
			Assert.Contains("MoveBack [button off]", Run("screen"));
		}

		[Fact]
		public void AnAttackWarnsOfAFriendAndOnceOfTheLowAttackPenaltyAndDealsTheDamageShown()
		{
			StartBattle(false);
			Begin();
			Run("click Ability.移動", "click Field " + Cell(7, 1), "wait 3", "click Ability.射撃");
			// (5, 1) holds the friendly warrior, so targeting it brings up the friend warning.
			Assert.Contains("Battle.SelectAbility.SelectTarget.AttackFriendWarning", Run("click Field " + Cell(5, 1)));
			Run("click CancelButton");
			// (8, 2) brings the low-attack-penalty warning, and after it
			// SystemData.ExplainedLowAttackPenalty is set.
			Assert.Contains("Battle.SelectAbility.SelectTarget.LowAttackPenaltyWarning", Run("click Field " + Cell(8, 2)));
			Run("click CancelButton");
			Assert.True(SystemData.ExplainedLowAttackPenalty);
			Run("point " + Cell(9, 1));
			// The Damage text shows a negative number, for example "-12", so it is negated to 12
			// to compare with DamageCount.
			var damage = -int.Parse(Host.Program.Find("ExpectingWindow").transform.Find("Damage").GetComponent<UnityEngine.UI.Text>().text);
			Run("click Field " + Cell(9, 1), "wait 5");
			Assert.Equal(damage, UnitAt(9, 1).DamageCount);
			Assert.Contains("Ability.射撃", Battle.Log.GetText());
			Assert.Equal("Unit.サモナー", Acting);
		}

		[Fact]
		public void AHealWarnsOfAnEnemyAndOfA0PercentHitOnADownedFriend()
		{
			StartBattle(false);
			Begin();
			// Once the archer waits the summoner acts, and its ヒール is chosen.
			Run("click Ability.待機", "wait 3", "click Ability.ヒール");
			// (9, 1) holds an enemy, so a heal aimed there brings up the enemy warning.
			Assert.Contains("Battle.SelectAbility.SelectTarget.SupprtEnemyWarning", Run("click Field " + Cell(9, 1)));
			Run("click CancelButton");
			// With the warrior's LP at zero, healing it gives the 0 percent warning.
			UnitAt(5, 1).SetLPZero();
			Assert.Contains("Battle.SelectAbility.SelectTarget.0PercentWarning", Run("click Field " + Cell(5, 1)));
		}

		[Fact]
		public void ASpellIsOffWhileItsCasterIsShortOfItsCostAndACastTakesTheCostFromTheMP()
		{
			StartBattle(false);
			Begin();
			var screen = Run("screen").Replace("\r", "");
			// The archer's entry shows MP 1 / 3 and ヒール off. After the wait the summoner shows 2 /
			// 11 with ファイア on, and one cast leaves 0, so ファイア costs 2 here.
			Assert.Contains("MP \"1 / 3 (+1)\"", screen);
			Assert.Contains("[button off]\n                Text \"Ability.ヒール\"\n                Count \"2\"", screen);
			screen = Run("click Ability.待機", "wait 3").Replace("\r", "");
			Assert.Contains("MP \"2 / 11 (+2)\"", screen);
			Assert.Contains("[button]\n                Text \"Ability.ファイア\"\n                Count \"2\"", screen);
			Assert.Contains("MP \"0 / 11 (+2)\"", Run("click Ability.ファイア", "click Field " + Cell(9, 1), "wait 5"));
		}

		[Fact]
		public void ASummonUnlockedInThePartyMenuPutsTheSummonedUnitOnTheChosenCellUnderItsSummoner()
		{
			// UnlockSummon runs on the map before the point is picked, so 召喚 is already there in
			// the battle.
			StartBattle(false, 10, 2, UnlockSummon);
			Begin();
			Run("click Ability.待機", "wait 3");
			var summoner = UnitAt(6, 1);
			Run("click Ability.召喚", "click Field " + Cell(7, 1), "wait 5");
			// The cell that was clicked, (7, 1), now holds the new unit.
			var summoned = UnitAt(7, 1);
			Assert.Equal(ShellType.ゾンビ, summoned.Ghost.Shell.ShellType);
			Assert.Same(summoner, summoned.Owner);
			Assert.Equal(PartyType.Friend, summoned.Party);
		}

		[Fact]
		public void WaitingEndsTheTurnAndSpendsItsActionPoint()
		{
			StartBattle(false);
			Begin();
			var archer = UnitAt(4, 1);
			Run("click Ability.待機", "wait 3");
			// The range allows up to 0.1 rather than exactly 0.
			Assert.InRange(archer.ActionPoint, 0f, 0.1f);
			Assert.NotEqual("Unit.アーチャーA", Acting);
		}

		[Fact]
		public void TheSurveyShowsAUnitsStatusAndGoesBackToTheCommands()
		{
			StartBattle(false);
			Begin();
			Assert.Contains("Battle.Survey.GuideMessage", Run("click Survey"));
			// Clicking an enemy's cell during the survey opens its status window.
			Assert.Contains("GhostStatusWindow(Clone)", Run("click Field " + Cell(9, 1), "wait 1"));
			Assert.Contains("Battle.Survey.GuideMessage", Run("click Back", "wait 1"));
			// Back returns to the survey guide, and Cancel then returns to the command window with
			// the status window gone.
			var screen = Run("click Cancel", "wait 1");
			Assert.Contains("Ability.移動", screen);
			Assert.DoesNotContain("GhostStatusWindow(Clone)", screen);
		}

		[Fact]
		public void TheSystemMenuShowsTheGoalLogConfigAndTitleAndHandsTheTurnToTheAI()
		{
			StartBattle(false);
			Begin();
			Run("click Ability.待機", "wait 3");
			var summoner = UnitAt(6, 1);
			var screen = Run("click SystemMenu", "click Purpose");
			Assert.Contains("Escape [button]", screen);
			Assert.Contains("Battle.Purpose.KillThemAll", screen);
			Run("click Notice(Clone)");
			Assert.Contains("Ability.待機", Run("click Log"));
			Assert.Contains("ConfigView(Clone)", Run("click LogView(Clone)/Close", "click Config"));
			Assert.Contains("Battle.SystemMenu.ReturnToTitle.Warning", Run("click ConfigView(Clone)/Close", "click Title"));
			// The return-to-title warning is cancelled; Auto is then confirmed and 10 seconds
			// pass.
			Run("click CancelButton", "click Auto", "click SubmitButton", "wait 10");
			Assert.True(Battle.AutoMode);
			Assert.Contains("\"Auto\"", Run("screen"));
			// An action point below 1 shows the summoner acted while Auto was on.
			Assert.True(summoner.ActionPoint < 1);
			// The menu tour must leave no exception text in log.
			Assert.DoesNotContain("Exception", log.ToString());
		}

		[Fact]
		public void AWonBattlesRewardsReachTheMapAndASave()
		{
			StartBattle(false, 10, 2, UnlockSummon);
			Begin();
			// Auto plays both sides, so the loop only waits and clicks Over.
			Run("click SystemMenu", "click Auto", "click SubmitButton");
			// Up to 600 waits of 2 seconds, clicking Over whenever it shows, until the Battle
			// scene unloads.
			for (var i = 0; i < 600 && SceneManager.GetSceneByName("Battle").isLoaded; i++)
			{
				if (Run("wait 2").Contains("Over [button]")) Run("click Over");
			}
			Assert.False(SceneManager.GetSceneByName("Battle").isLoaded);
			var money = GameData.Instance.Money;
			Assert.True(money > 1000);
			Assert.Contains(ChapterType.Stage2_1_1, GameData.Instance.ClearedChapters);
			// Saves through the menu; after Restart, slot 0 is loaded and must give the same
			// money.
			Run("click MenuButton", "click Save", "click SaveDataViewItem(Clone)", "click SubmitButton", "wait 1");
			Restart();
			GameData.Create(SaveData.Load(0));
			Assert.Equal(money, GameData.Instance.Money);
		}

		[Fact]
		public void TheFieldPansByDragAndScrollAndTheCursorShowsTheUnitUnderIt()
		{
			StartBattle(false);
			Begin();
			Run("click Ability.移動");
			var start = Battle.EyeTarget.Goal.x;
			// Dragging the field 100 to the left raises the eye goal's x, and a scroll of 1 then
			// lowers it again.
			Run("drag Field -100 0", "wait 1");
			var dragged = Battle.EyeTarget.Goal.x;
			Assert.True(dragged > start);
			Run("scroll Field 1", "wait 1");
			Assert.True(Battle.EyeTarget.Goal.x < dragged);
			// Pointing at a unit puts its name in the unit window, so Acting shows the pointed
			// enemy here.
			Run("point " + Cell(9, 1));
			Assert.Equal("Unit.ウォリアーE", Acting);
		}

		[Fact]
		public void EscapingLosesTheBattleAndGoesBackToTheMap()
		{
			StartBattle(false);
			Begin();
			Run("click SystemMenu", "click Escape");
			Assert.Contains("Over [button]", Run("click SubmitButton", "wait 2"));
			// WorstedCount stays 0 until Over is clicked, then becomes 1.
			Assert.Equal(0, GameData.Instance.WorstedCount);
			Run("click Over", "wait 3");
			Assert.Equal(1, GameData.Instance.WorstedCount);
			Assert.True(SelectStage.Instance.gameObject.activeSelf);
			Assert.False(SceneManager.GetSceneByName("Battle").isLoaded);
		}

		[Fact]
		public void AMoveClimbsOneCellButNotTwoPaysTheCellsCostAndStopsAtWallsAndEnemies()
		{
			StartBattle(false);
			Begin();
			var move = (MoveAbility)Ability.Load("移動");
			// The enemy at (9, 1) can reach (10, 2).
			Assert.Contains(new Point2(10, 2), Battle.ComputeMoveRange(out var distances, UnitAt(9, 1), move));
			var range = Battle.ComputeMoveRange(out distances, UnitAt(4, 1), move);
			// From (4, 1), (4, 2) gets a distance but (4, 3) does not, and (3, 3) is out of range.
			Assert.Contains(new Point2(4, 2), distances.Distances.Keys);
			Assert.DoesNotContain(new Point2(4, 3), distances.Distances.Keys);
			Assert.DoesNotContain(new Point2(3, 3), range);
			range = Battle.ComputeMoveRange(out distances, UnitAt(6, 1), move);
			// From (6, 1), one step to (7, 1) already counts 2. (8, 1) is a wall (see the first
			// test), and (9, 1) and (8, 2) hold enemies, so none of the three gets a distance.
			Assert.Equal(2, distances.Distances[new Point2(7, 1)]);
			Assert.DoesNotContain(new Point2(8, 1), distances.Distances.Keys);
			Assert.DoesNotContain(new Point2(9, 1), distances.Distances.Keys);
			Assert.DoesNotContain(new Point2(8, 2), distances.Distances.Keys);
		}

		[Fact]
		public void DamageFollowsHeightRandomRangeCriticalAndElement()
		{
			StartBattle(false);
			Begin();
			var archer = UnitAt(4, 1);
			var enemy = UnitAt(8, 2);
			// Builds the damage preview the way a real attack would: attacker's level and attack
			// status for the ability, target's computed status, both HPs, and the given relative
			// position.
			DamageBuilder Build(Unit attacker, string ability, Unit target, RelativePosition position) =>
				new DamageBuilder(attacker.Ghost.Level, new UnitAttackStatus(attacker, (EngageAbility)Ability.Load(ability)), target.ComputeStatus(), attacker.HP, target.HP, false, position);
			var level = Build(archer, "射撃", enemy, RelativePosition.SameHeight);
			var below = Build(archer, "射撃", enemy, RelativePositionUtil.GetRelativePosition(archer.position, enemy));
			Assert.True(below.lowAttackPenalty);
			// The low-attack penalty halves accuracy, so the result matches the level value halved
			// with integer division.
			Assert.Equal(level.Accuracy / 2, below.Accuracy);
			var above = Build(archer, "射撃", enemy, RelativePosition.HigherToLower);
			Assert.True(above.MinValue > level.MinValue);
			var attack = Build(UnitAt(5, 1), "攻撃", enemy, RelativePosition.SameHeight);
			Assert.True(attack.MinValue < attack.MaxValue);
			var snipe = Build(archer, "狙撃", enemy, RelativePosition.SameHeight);
			// Twenty snipe rolls with this seed include both a critical, (int)(MinValue * 1.5),
			// for example 11 giving 16, and a failed critical at MinValue.
			var damages = snipe.GenerateDamages(out _, 20);
			Assert.Contains(damages, a => a.Critical == Critical.Success && a.Value == (int)(snipe.MinValue * 1.5f));
			Assert.Contains(damages, a => a.Critical == Critical.Fail && a.Value == snipe.MinValue);
			// ファイア is resisted by the unit at (9, 1) and lands normally on (8, 2).
			EffectiveType Fire(Unit target) => Build(UnitAt(6, 1), "ファイア", target, RelativePosition.SameHeight).GenerateDamages(out _, 1)[0].EffectiveType;
			Assert.Equal(EffectiveType.Resist, Fire(UnitAt(9, 1)));
			Assert.Equal(EffectiveType.Normal, Fire(enemy));
		}

		[Fact]
		public void TheTurnQueuePutsReadyUnitsFirstByActionPointThenAgilityThenTheSoonestReady()
		{
			StartBattle(false);
			Begin();
			var summoner = UnitAt(6, 1);
			var warrior = UnitAt(5, 1);
			var archer = UnitAt(4, 1);
			var enemy = UnitAt(9, 1);
			summoner.ActionPoint = 2;
			archer.ActionPoint = 1;
			warrior.ActionPoint = 0.5f;
			enemy.ActionPoint = 0.9f;
			UnitAt(8, 2).ActionPoint = 0;
			// Reads the private unitManager field by reflection, so renaming that field breaks
			// this test.
			var units = (UnitManager)typeof(TORVAVIA.Battle).GetField("unitManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Battle);
			// With points 2, 1, 0.9 and 0.5 the summoner comes first and again third; the unit at
			// (8, 2) with 0 points is not in the five.
			Assert.Equal(new[] { summoner, archer, summoner, enemy, warrior }, units.CreateTurnQueue(5));
		}
	}
}
