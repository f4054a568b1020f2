/*
 * Shared coroutine helpers for scripted battle sequences. They place enemy, guest and friendly
 * units on tagged field cells, move the camera target, show talk lines, play ability effects for
 * show and grant rewards. Unit creation goes either through the private CreateGuest or the
 * Ghost-based CreateFriend. Both return a CreateUnitOperation that a coroutine can yield to wait
 * out the appear motion. DeployFriends runs DeploySummoner and then DeploySlaves, and DeploySlaves
 * needs a unit of ShellType サモナー already on the field. Every helper reads its shared state from
 * Battle.Instance and GameData.Instance.
 */
namespace TORVAVIA.Battles {
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using TORVAVIA;

	public abstract class BattleScript : GameScript {
		protected CreateUnitOperation CreateEnemy(string tag, Shell shell, int level, int waitTurnCount = 0, bool leftAngle = true, int rank = 0, bool playMotion = true) {
			// Free cells under the tag are ordered by largest x, then largest y. For example, free
			// cells (2,5) and (4,1) give (4,1).
			var cells = Battle.Instance.BattleField.Tags[tag].Where(a => !Battle.Instance.FindUnit(a.x, a.y)).OrderByDescending(a => a.x).ThenByDescending(a => a.y);
			// When every tagged cell is occupied, a random tagged cell is used and may already
			// hold a unit. The int overload of Random.Range excludes its upper bound, so the index
			// stays in range.
			var cell = cells.Any() ? cells.First() : Battle.Instance.BattleField.Tags[tag][UnityEngine.Random.Range(0, Battle.Instance.BattleField.Tags[tag].Count)];

			return this.CreateEnemy(cell, shell, level, waitTurnCount, leftAngle, rank, playMotion);
		}

		/// <summary>
		/// By default enemies face -90 degrees, the mirror of friends, which face 90 degrees by
		/// default.
		/// </summary>
		protected CreateUnitOperation CreateEnemy(Point2 position, Shell shell, int level, int waitTurnCount = 0, bool leftAngle = true, int rank = 0, bool playMotion = true) {
			return this.CreateGuest(position, shell, PartyType.Enemy, level, waitTurnCount, leftAngle ? -90f : 90f, rank, playMotion);
		}

		protected CreateUnitOperation CreateFriend(string tag, Shell shell, int level, int waitTurnCount = 0, bool rightAngle = true, int rank = 0, bool playMotion = true, bool underControll = false) {
			var op = this.CreateGuest(tag, shell, PartyType.Friend, level, waitTurnCount, rightAngle ? 90f : -90f, rank, playMotion);
			// CreateGuest always clears UnderControll, so the requested value has to be applied
			// after it returns.
			op.Unit.UnderControll = underControll;
			return op;
		}

		/// <summary>
		/// Uses the first cell listed for the tag, with no occupancy check.
		/// </summary>
		private CreateUnitOperation CreateGuest(string tag, Shell shell, PartyType party, int level, int waitTurnCount = 0, float angle = -90f, int rank = 0, bool playMotion = true) {
			var cells = Battle.Instance.BattleField.Tags[tag];
			return this.CreateGuest(cells[0], shell, party, level, waitTurnCount, angle, rank, playMotion);
		}

		private CreateUnitOperation CreateGuest(Point2 cell, Shell shell, PartyType party, int level, int waitTurnCount = 0, float angle = -90f, int rank = 0, bool playMotion = true) {
			var unit = Battle.Instance.CreateGuestUnit(party, cell.x, cell.y, shell, level, angle);
			unit.UnderControll = false;
			// The default enemy rank plus the offset, clamped at 0; this applies to friends made
			// here as well. For example, a default of 2 with rank -5 gives 0.
			unit.Rank = Mathf.Max(GameData.Instance.DefaultEnemyUnitRank + rank, 0);
			unit.RemainingWaitTurnCount = waitTurnCount;
			// With a motion, the camera target moves to the unit and the operation waits 0.5 s.
			// Without one, the operation completes at once.
			if (playMotion) {
				Battle.Instance.EyeTarget.MoveTo(unit.PivotPosition);
				unit.PlayAppearMotion();
				return new CreateUnitOperation(unit, 0.5f);
			}
			return new CreateUnitOperation(unit, 0f);
		}

		protected IEnumerator DeploySummoner() {
			var tag = "F1";
			var cells = Battle.Instance.BattleField.Tags[tag];
			var cell = cells[0];
			// The summoner gets camera focus and plays its appear motion. The ally goes 6 columns
			// to the left with neither: an F1 cell of (10,3) puts the ally at (4,3).
			var op = CreateFriend(cell, GameData.Instance.Summoner, true, true, 90f);
			if (GameData.Instance.Ally != null) {
				var allyCell = cell;
				allyCell.x -= 6;
				this.CreateFriend(allyCell, GameData.Instance.Ally, false, true, 90f);
			}
			// Only the summoner's operation is awaited, followed by one extra second.
			yield return op;
			yield return new WaitForSeconds(1f);
		}

		protected IEnumerator DeploySlaves() {
			var tag = "F1";
			var cells = Battle.Instance.BattleField.Tags[tag];
			var cell = cells[0];
			var leaderUnit = Battle.Instance.FindUnit(ShellType.サモナー);
			// Lighting is halved during the summoning and restored to 1 after all slaves appear.
			leaderUnit.Battle.LightingController.SetVolume(0.5f);
			leaderUnit.PlaySpellMotion();
			BattleResource.Instance.CreateMagicCastEffect(leaderUnit.FootPosition);
			this.Focus(leaderUnit);
			yield return new WaitForSeconds(0.5f);
			var ghosts = GameData.Instance.BattleSlaves;
			// The slave in slot i lands i+1 columns left of the F1 cell. With x=10, slot 0 goes to
			// x=9 and slot 2 to x=7, and a null slot leaves its column empty.
			for (int i = 0; i < ghosts.Length; i++) {
				if (ghosts[i] != null) {
					var slaveCell = cell;
					slaveCell.x -= i + 1;
					// Created without focus or motion, so the operation finishes immediately.
					var op = this.CreateFriend(slaveCell, ghosts[i], false, false, 90f);
					// The tint value ramps from 0 to 1, taking the unit from black to its normal
					// color.
					Tween.Value(op.Unit.gameObject, 0.8f, true).From(0f).To(1f).Callback(a => {
						op.Unit.Color = new Color(a, a, a, 1f);
					});
					yield return op;
					BattleResource.Instance.CreateSummonEffect(op.Unit.FootPosition);
					yield return new WaitForSeconds(0.5f);
				}
			}
			leaderUnit.PlayStandMotion();
			leaderUnit.Battle.LightingController.SetVolume(1f);
			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Yielding an IEnumerator makes Unity run it as a nested coroutine, so the two phases run
		/// strictly in sequence.
		/// </summary>
		protected IEnumerator DeployFriends() {
			yield return this.DeploySummoner();
			yield return this.DeploySlaves();
		}

		/// <summary>
		/// Returns a CreateUnitOperation typed as IEnumerator, which is valid because
		/// CustomYieldInstruction implements IEnumerator.
		/// </summary>
		protected IEnumerator CreateFriend(string tag, Ghost ghost, bool focus, bool playMotion, float angle = 90f) {
			var cells = Battle.Instance.BattleField.Tags[tag];
			return this.CreateFriend(cells[0], ghost, focus, playMotion, angle);
		}

		/// <summary>
		/// Unlike CreateGuest, this overload does not set rank or wait turns, and its appear wait
		/// is 0.4 s.
		/// </summary>
		protected CreateUnitOperation CreateFriend(Point2 pos, Ghost ghost, bool focus, bool playMotion, float angle) {
			var unit = Battle.Instance.CreateUnit(PartyType.Friend, pos.x, pos.y, ghost);
			unit.SetAngle(angle);
			if (focus) {
				Battle.Instance.EyeTarget.MoveTo(unit.PivotPosition);
			}
			if (playMotion) {
				unit.PlayAppearMotion();
				return new CreateUnitOperation(unit, 0.4f);
			} else {
				return new CreateUnitOperation(unit, 0f);
			}
		}

		protected void CreateWaterMoon() {
			var prefab = Resources.Load<GameObject>("Battle/WaterMoon");
			// The instance is parented to the battle field. Its right axis is aligned with the
			// camera rotation, and it is centred on the field bounds.
			var go = Object.Instantiate(prefab, Battle.Instance.BattleField.transform, false);
			go.transform.right = Battle.Instance.EyeTarget.Rotation * Vector3.right;
			go.transform.position = Battle.Instance.BattleField.Bounds.center;
		}

		/// <summary>
		/// Returns the first unit whose shell type matches, or null if none does.
		/// </summary>
		protected Unit SearchUnit(ShellType shell) {
			return Battle.Instance.AllUnits.Find(a => a.Ghost.Shell.ShellType == shell);
		}

		protected void Focus(ShellType shell) {
			var unit = Battle.Instance.AllUnits.Find(a => a.Ghost.Shell.ShellType == shell);
			this.Focus(unit);
		}

		/// <summary>
		/// Unity's bool conversion skips both null and destroyed units.
		/// </summary>
		protected void Focus(Unit unit) {
			if (unit) {
				Battle.Instance.EyeTarget.MoveTo(unit.PivotPosition);
			}
		}

		protected void Focus(string tag) {
			var cells = Battle.Instance.BattleField.Tags[tag];
			var position = StageUtil.GetUnitFootPosition(cells[0].x, cells[0].y);
			Battle.Instance.EyeTarget.MoveTo(position);
		}

		/// <summary>
		/// Jumps the camera to the first unit whose shell has this talker. If no unit matches, the
		/// camera stays where it is.
		/// </summary>
		protected IEnumerator Talk(int index, TalkerType talker, string message, bool vibrate = false) {
			var unit = Battle.Instance.AllUnits.FirstOrDefault(a => a.Ghost.Shell.HasTalker(talker));
			if (unit) {
				Battle.Instance.EyeTarget.JumpTo(unit.PivotPosition);
			}

			return base.Talk(index, talker, message, vibrate: vibrate);
		}

		/// <summary>
		/// Finds the speaker by ghost id and passes its localized name as the talker label at index
		/// 0.
		/// </summary>
		protected IEnumerator Talk(System.Guid ghostId, string message) {
			var unit = Battle.Instance.AllUnits.Find(a => a.Ghost.Id == ghostId);
			if (unit) {
				Battle.Instance.EyeTarget.JumpTo(unit.PivotPosition);
			}

			return base.Talk(0, Localization.Get(unit.Ghost.Name), message, vibrate: false);
		}

		/// <summary>
		/// Plays an ability's visual effect with fixed results. Each target gets hitCount copies of
		/// a 1-point hit, damage or heal depending on ability type. Damage labels and the cast
		/// window are hidden.
		/// </summary>
		protected static IEnumerator PlayAbilityEffectDemo(EngageAbility ability, Unit unit, Point2 targetCell) {
			Battle.Instance.EyeTarget.MoveTo(unit.PivotPosition);
			var damage = new Damage(ability.Type == EngageAbilityType.Attack ? DamageType.Damage : DamageType.Heal, 1, DamageResultType.Success, Critical.Fail, EffectiveType.Normal, false);
			// One Damage instance is repeated, and every target shares this same list.
			var damages = Enumerable.Repeat(damage, ability.hitCount).ToList();
			var attackStatus = new UnitAttackStatus(unit, ability);
			HashSet<Point2> area;
			var targets = Battle.Instance.ComputeAbilityTargets(targetCell.x, targetCell.y, attackStatus, out area);
			var result = new DamageResult(targets.ToDictionary(a => a, _ => damages), true);
			var parameter = new EffectParameter(attackStatus, result, targetCell);
			parameter.HideDamageLabel = true;
			parameter.HideCastWindow = true;
			// Waits for the effect asset to load, then polls each frame until the effect's second
			// callback clears processing.
			var loadTask = ability.LoadAbilityEffectAsync();
			yield return loadTask;
			var processing = true;
			var effect = loadTask.Asset;
			effect.PlayEffect(() => { }, () => processing = false, parameter);
			while (processing) {
				yield return null;
			}
		}

		protected void SetCellType(string tag, CellTypes types) {
			foreach (var c in Battle.Instance.BattleField.Tags[tag]) {
				Battle.Instance.BattleField.Cells[c.x, c.y].SetType(types);
			}
			// A single refresh runs after all tagged cells have their new type.
			Battle.Instance.BattleField.RefreshCellStateEffect();
		}

		protected Context Context { get { return Battle.Instance.Context; } }

		/// <summary>
		/// Money and articles are added to game data before the view is shown. Each listed article
		/// adds one, so a duplicate entry counts twice.
		/// </summary>
		protected IEnumerator GetArticles(int money, params Article[] articles) {
			GameData.Instance.Money += money;
			if (articles != null) {
				foreach (var a in articles) {
					GameData.Instance.ArticleCounts[a] += 1;
				}
			}
			var processing = true;
			Battle.Instance.ShowRewardView(
				headerMessage: null,
				footerMessage1: null,
				footerMessage2: null,
				currentMoney: money,
				currentArticles: articles,
				callback: () => processing = false);
			while (processing) {
				yield return null;
			}
		}

		/// <summary>
		/// Stays pending until Time.time passes the creation time plus the duration. A duration of
		/// 0 ends at the first check.
		/// </summary>
		public class CreateUnitOperation : CustomYieldInstruction {
			private readonly Unit unit;
			private float finishTime;

			public CreateUnitOperation(Unit unit, float duration) {
				this.unit = unit;
				this.finishTime = Time.time + duration;
			}

			public Unit Unit { get { return this.unit; } }

			public override bool keepWaiting {
				get {
					return this.finishTime > Time.time;
				}
			}
		}
	}
}
