/*
 * Drives battle rules through BossBattleTest's boss stage without playing whole turns. Most checks
 * build an EngageExpectation or EngageAction directly and read the per-target builders, which are
 * keyed by unit. The slot check works on the saved party's first slave, and only the summon check
 * steps the engine, passing the friends' turns with RunUntil until the AI's zombie exists.
 */
using System.Collections.Generic;
using System.Linq;
using TORVAVIA;
using TORVAVIA.Battles;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The mends of issue 3 that change what a job computes: the zero members of the [Flags] enums in damage and
	/// equipment, and the AI's summon choice; and the expected damage with criticals.
	/// </summary>
	public class DamageSlotAndSummonRulesTest : BossBattleTest
	{
		[Fact]
		public void AntiFamilyTurnsAHealIntoBoostedDamageAndAnAbsorbedElementIntoAHeal()
		{
			StartBattle();
			var summoner = Find(ShellType.サモナー);
			var warrior = Find(ShellType.ウォリアーA);
			// The zombie is added as an enemy guest so that one ホーリー expectation covers an undead
			// target and a living friend together.
			var zombie = Battle.CreateGuestUnit(PartyType.Enemy, 9, 1, ShellType.ゾンビ.Load(), 5, -90f);
			// Create yields one builder per listed target, read back through builders by unit, so
			// both outcomes come from the same attack status.
			var holy = EngageExpectation.Create(new UnitAttackStatus(summoner, (EngageAbility)Ability.Load("ホーリー")), new List<Unit> { zombie, warrior });
			Assert.Equal(DamageType.Damage, holy.builders[zombie].DamageType);
			Assert.Equal(DamageType.Heal, holy.builders[warrior].DamageType);
			// The boost is read from each target's computed status: 1.5 against the zombie, and 1
			// (no change) against the warrior.
			Assert.Equal(1.5f, zombie.ComputeStatus().GetAntiFamiliesBoost(FamilyTypes.アンデッド));
			Assert.Equal(1f, warrior.ComputeStatus().GetAntiFamiliesBoost(FamilyTypes.アンデッド));

			// The second case uses the stage's own units: ファイア is expected to heal the necromancer
			// but damage the goblin.
			var fire = EngageExpectation.Create(new UnitAttackStatus(summoner, (EngageAbility)Ability.Load("ファイア")),
				new List<Unit> { Find(ShellType.ネクロマンサー), Find(ShellType.ゴブリン) });
			Assert.Equal(DamageType.Heal, fire.builders[Find(ShellType.ネクロマンサー)].DamageType);
			Assert.Equal(DamageType.Damage, fire.builders[Find(ShellType.ゴブリン)].DamageType);
		}

		[Fact]
		public void TheExpectedDamageOfAnAttackCountsItsChanceOfACritical()
		{
			Begin();
			var goblin = Find(ShellType.ゴブリン);
			// The EngageAction is only built, not executed, so its expectation can be read without
			// changing the battle.
			var builder = new EngageAction(Find(ShellType.アーチャーA), (EngageAbility)Ability.Load("狙撃"), goblin.position).engageExpectation.builders[goblin];
			// A chance strictly between 0 and 100 keeps the comparison below a real mix of
			// critical and normal hits.
			Assert.InRange(builder.CriticalAccuracy, 1, 99);
			// The right side is the plain mean times the hit chance: with MinValue 10, MaxValue 20
			// and Accuracy 80 it is 15 × 0.8 = 12, and DamageExpectation must exceed that.
			Assert.True(builder.DamageExpectation() > (builder.MinValue + builder.MaxValue) / 2f * builder.Accuracy / 100f);
		}

		[Fact]
		public void AnArticleFitsOnlySlotsThatTheOtherEquipmentLeavesFree()
		{
			StartBattle();
			// Slave 0 is the warrior, the first entry of the saved slaves list.
			var warrior = GameData.Instance.BattleSlaves[0];
			var sword = (EquipableArticle)Article.Load("アイアンソード");
			// Writing the slot directly skips the fit check, so the sword already occupies slot 0
			// for the checks that follow.
			warrior.EquipArticles[0] = sword;
			Assert.True(warrior.IsChangeableEquipment(sword, 0));
			Assert.False(warrior.IsChangeableEquipment(sword, 1));
			Assert.True(warrior.IsChangeableEquipment((EquipableArticle)Article.Load("革鎧"), 1));
		}

		[Fact]
		public void TheAISummonsIntoALaunchableCellOfItsRange()
		{
			Begin();
			var boss = Find(ShellType.ネクロマンサー);
			// Friends' turns are passed with Wait, so only the AI acts until the zombie exists.
			RunUntil(() => Find(ShellType.ゾンビ) != null);
			var zombie = Find(ShellType.ゾンビ);
			Assert.Equal(PartyType.Enemy, zombie.Party);
			Assert.Equal(boss, zombie.Owner);
			// Only the x distance is checked; the zombie must land one or two columns from the
			// boss.
			Assert.InRange(System.Math.Abs(zombie.position.x - boss.position.x), 1, 2);
		}
	}
}
