/*
 * Runs one turn-based battle scene from setup to payout. LoadAsync stores the stage arguments in a
 * static Builder and loads the scene additively, and the Start coroutine then reads them to build
 * the field, camera, lighting, treasures and weather before it sets _started. Each frame, Update
 * first drains the queued start and cycle scripts. After that, whenever no turn and no coroutine
 * is running, it advances battle time until a unit has a full action point and starts that unit's
 * turn. The turn object reports back through OnFinishTurn, which runs end-of-turn effects,
 * destruction checks and ZOC updates. The fields turn, currentUnit, tasks and the
 * CoroutineProcessor's coroutine count decide which Update branch runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVAVIA {
	/// <summary>
	/// Required because the CoroutineProcessor property looks this component up on every access,
	/// and Update stays idle while it has running coroutines.
	/// </summary>
	[RequireComponent(typeof(CoroutineProcessor))]
	public class Battle : MonoBehaviour, IWeatherEffector {
		[SerializeField] Battles.BattleField battleField;
		[SerializeField] LightingController lightingController;
		[SerializeField] SpriteStudio.Manager spriteStudioManager;
		CoroutineProcessor coroutineProcessor;
		/// <summary>
		/// FIFO of script tasks that Start fills. Update runs them one after another before any
		/// unit takes a turn.
		/// </summary>
		Queue<Task> tasks = new Queue<Task>();
		[SerializeField] Battles.BattleCycleScript judgeScript;
		[SerializeField] Battles.BattleUI UI;
		/// <summary>
		/// Holds the judge script plus the stage's own cycle scripts, sorted by Order; it stays
		/// empty on demo stages. Unfinished scripts run at each turn start and around every
		/// destruction check.
		/// </summary>
		List<Battles.BattleCycleScript> cycleScripts;
		Battles.UnitManager unitManager;
		/// <summary>
		/// Non-null while a CommandTurn or AITurn is in progress. Update only selects the next unit
		/// while this is null, and OnFinishTurn clears it.
		/// </summary>
		Battles.Turn turn;
		/// <summary>
		/// Carried across frames. Update drops it once the unit leaves AllUnits or its action point
		/// falls below 1.
		/// </summary>
		Battles.Unit currentUnit;
		[SerializeField] CameraController eyeTarget;
		[SerializeField] Battles.UnitMarker currentUnitMarker;
		Battles.Log log = new Battles.Log();
		Battles.Context context = new Battles.Context();
		/// <summary>
		/// Static so the arguments survive the additive scene load that creates this component.
		/// Start reads it and then sets it to null.
		/// </summary>
		static Battles.Builder Builder { get; set; }
		/// <summary>
		/// Set in Awake and cleared in OnDestroy only if it still points here, so destroying an
		/// older battle cannot null out a newer one.
		/// </summary>
		public static Battle Instance { get; private set; }

		void Awake() {
			Instance = this;
		}
		void OnDestroy() {
			if (Instance == this) {
				Instance = null;
			}
		}
		public Battles.BattleField BattleField => battleField;
		public LightingController LightingController => lightingController;
		public SpriteStudio.Manager SpriteStudioManager => spriteStudioManager;
		CoroutineProcessor CoroutineProcessor => GetComponent<CoroutineProcessor>();
		public Battles.PartyManager PartyManager { get; private set; }
		/// <summary>ドロップする予定になっているお金</summary>
		public int DroppedMoney { get; set; }
		/// <summary>ドロップする予定になっている所持アーティクル</summary>
		public List<Article> DroppedArticles { get; private set; }
		public CameraController EyeTarget => eyeTarget;
		public Battles.UnitMarker CurrentUnitMarker => currentUnitMarker;
		public Stage Stage { get; protected set; }
		public Battles.TreasureManager TreasureManager { get; protected set; }
		public Battles.SoulManager SoulManager { get; protected set; }
		public float Time { get; private set; }
		Action<BattleResultType> Callback { get; set; }
		public bool IsSimulate { get; private set; }
		public int EnemyLevelOffset { get; private set; }
		public string PurposeMessage { get; set; }

		public Battles.Log Log => log;
		public Battles.Context Context => context;

		/// <summary>
		/// Must be called before the scene starts, because Stage, IsSimulate, EnemyLevelOffset and
		/// Callback are only assigned from Builder in Start. A second call before Start runs
		/// replaces the stored Builder.
		/// </summary>
		public static AsyncOperation LoadAsync(GameObject stagePrefab, bool isSimulate, int enemyLevelOffset, Action<BattleResultType> callback) {
			Builder = new Battles.Builder();
			Builder.stagePrefab = stagePrefab;
			Builder.IsSimulate = isSimulate;
			Builder.EnemyLevelOffset = enemyLevelOffset;
			Builder.callback = callback;
			return SceneManager.LoadSceneAsync(Constants.BattleSceneName, LoadSceneMode.Additive);
		}

		System.Collections.IEnumerator Start() {
			unitManager = new Battles.UnitManager(this);
			// Makes the battle scene active, so objects created without a parent after this point
			// belong to it rather than to the scene that loaded it.
			SceneManager.SetActiveScene(gameObject.scene);
			PartyManager = new Battles.PartyManager();
			DroppedArticles = new List<Article>();
			TreasureManager = new Battles.TreasureManager(this);
			SoulManager = new Battles.SoulManager(this);
			Time = 0;
			if (Builder != null) {
				Stage = Instantiate(Builder.stagePrefab, transform).GetComponent<Stage>();
				IsSimulate = Builder.IsSimulate;
				EnemyLevelOffset = Builder.EnemyLevelOffset;
				Callback = Builder.callback;
				Builder = null;
			}
			// In simulation the talk system is forced into auto mode, so dialogue does not wait
			// for input.
			TalkSystem.ForceAuto = IsSimulate;
			// The UI starts in demo mode; RefreshUI switches it off only after the start script
			// queue has emptied on a non-demo stage.
			UI.SetDemo(true);
			var t = new TiledMap(Stage.tiledMap);
			// Waits for the field to be built, since the camera bounds, post effects and tag
			// lookups below read it.
			yield return TaskManager.Instance.StartCoroutineAsync(battleField.CreateAsync(t, eyeTarget.CameraDistance));
			EyeTarget.Bounds = BattleField.GetEyeTargetBounds(EyeTarget);
			BattleUtil.InitializePostEffect(eyeTarget, t);
			cycleScripts = new List<Battles.BattleCycleScript>();
			// A demo stage gets no cycle scripts at all, so the script loops in StartTurnCoroutine
			// and CheckDestroyCoroutine do nothing there.
			if (Stage.IsDemo) {
				// Do Nothing.
			} else {
				cycleScripts.Add(judgeScript);
				cycleScripts.AddRange(Stage.CycleScripts);
				// OrderBy is a stable sort, so scripts with equal Order keep their insertion
				// order, with the judge script first.
				cycleScripts = cycleScripts.OrderBy(a => a.Order).ToList();
			}
			EyeTarget.JumpTo(Battles.StageUtil.GetCenter(battleField.Width, battleField.Height));
			{
				// These starting values stay in effect when the map has no properties at all.
				var rotationX = Constants.CameraRotationX;
				var rotation = 0f;
				if (t.Properties != null) {
					rotationX = t.Properties.TryGetValue("cameraRotationX", rotationX);
					rotation = t.Properties.TryGetValue("cameraRotation", rotation);
				}
				// rotationX sets the camera pitch and rotation sets the turn around the vertical
				// axis.
				EyeTarget.Rotation = Quaternion.Euler(rotationX, rotation, 0);
			}
			{
				var pointLight = 0f;
				var directionalLight = 0f;
				var ambientLight = Color.white;
				if (t.Properties != null) {
					pointLight = t.Properties.TryGetValue("pointLight", pointLight);
					directionalLight = t.Properties.TryGetValue("directionalLight", directionalLight);
					ambientLight = t.Properties.TryGetValue("ambientLight", ambientLight);
				}
				LightingController.SetLocationLight(ambientLight, directionalLight, Color.clear, pointLight);
			}
			// Each key becomes the tag "T" plus the key, for example key 3 gives "T3", and the
			// treasure goes on the first cell with that tag. A string value loads that article; a
			// Money value places money only; any other value type is skipped.
			var treasures = Stage.StartScript.Treasures;
			if (treasures != null) {
				foreach (var it in treasures) {
					var tag = "T" + it.Key;
					// Requires the tag to exist with at least one cell.
					var pos = battleField.Tags[tag][0];
					if (it.Value is string articleName) {
						var loader = Article.LoadAsync(articleName);
						yield return loader;
						var succeeded = TreasureManager.TryAdd(pos, new List<Article> { loader.Asset });
					} else if (it.Value is Money money) {
						var succeeded = TreasureManager.TryAdd(pos, null, money.Value);
					}
				}
			}
			// The start script is queued first, followed by the unfinished cycle scripts, and
			// Update runs them in that order.
			tasks.Enqueue(new ScriptTask(Stage.StartScript, UI));
			foreach (var it in cycleScripts) {
				if (it.Finished) {
					continue;
				}
				tasks.Enqueue(new ScriptTask(it, UI));
			}
			// The weather is loaded and applied to this battle, as an IWeatherEffector, before the
			// cell state effects are refreshed.
			var weatherLoader = new WeatherLoader(Stage.Weather);
			yield return weatherLoader;
			weatherLoader.Asset.Apply(this);
			battleField.RefreshCellStateEffect();
			// Set only after all setup has finished; until then Update returns immediately.
			_started = true;
			Fade.Instance.FadeIn(null);
			yield return Resources.UnloadUnusedAssets();
		}

		bool _started = false;

		/// <summary>
		/// Shows demo mode while the stage is a demo or the start scripts are still running, then
		/// refreshes the turn-order preview if any units exist.
		/// </summary>
		void RefreshUI() {
			UI.SetDemo(Stage.IsDemo || !finishedStartScript);
			if (unitManager.Units.Count > 0) {
				var queue = unitManager.CreateTurnQueue(UI.UnitQueueCount);
				UI.SetUnitQueue(queue);
			}
		}
		void Update() {
			// Agility is the status used to convert missing action points into elapsed time.
			const StatusType VirtualBaseStatus = StatusType.敏捷;
			if (!_started) {
				return;
			}
			// Any running coroutine, such as a turn start or turn finish, blocks all other
			// progress this frame.
			if (CoroutineProcessor.CoroutineCount > 0) {
			} else if (tasks.Count > 0) {
				// Starts the head task if it has not started yet. A task that is already finished
				// is dequeued and the next one is tried in the same frame; an unfinished task
				// stops the loop until a later frame.
				while (tasks.Count > 0) {
					if (!tasks.Peek().Processing && !tasks.Peek().Finished) {
						tasks.Peek().Start();
					}
					if (tasks.Peek().Finished) {
						tasks.Dequeue();
					} else {
						break;
					}
				}
				// This branch is only entered while tasks remain, so it fires once: the start
				// scripts are marked done, and a demo stage halts at this point.
				if (tasks.Count == 0) {
					finishedStartScript = true;
					if (Stage.IsDemo) {
						Halt();
					}
				}
			} else if (!Stage.IsDemo && turn == null) {
				RefreshUI();
				if (currentUnit) {
					if (!AllUnits.Contains(currentUnit)) {
						currentUnit = null;
					} else if (currentUnit.ActionPoint < 1) {
						currentUnit = null;
					}
				}
				if (!currentUnit) {
					// 今すぐ行動可能なユニットがいないか確認し、
					currentUnit = AllUnits.Find(a => a.Quick);
					// いないなら適当に検索しておく。
					if (!currentUnit) {
						// Computed once, as the highest agility among all units at that moment,
						// and cached for the rest of the battle.
						if (baseAgility == null) {
							// 生存している勢力の敏捷を比較し最大値を取得し、
							baseAgility = AllUnits.Max(a => a.ComputeStatus().FinalStatus[VirtualBaseStatus]);
						}
						// 次に行動するユニットを取得する。
						var units = unitManager.CreateTurnQueue(1);
						// Takes the head of a one-entry turn queue as the unit that acts next.
						currentUnit = units[0];
					}
					// Example: AP 0.4 and agility 20 give diff 0.6 and duration 0.03; with
					// baseAgility 50, Time grows by 1.5, and every unit is then charged for
					// duration 0.03.
					if (currentUnit.ActionPoint < 1) {
						// 行動開始までに必要なAPの差分を算出し、
						var diff = 1f - currentUnit.ActionPoint;
						// 敏捷値に応じて必要時間を算出する。
						var status = currentUnit.ComputeStatus().FinalStatus[VirtualBaseStatus];
						var duration = diff / status;
						// 経過時間を基準となる敏捷値に揃え、
						Time += duration * baseAgility.Value;
						battleField.RefreshCellStateEffect();
						// 経過時間分の行動ゲージを付与する。
						unitManager.ChargeActionPoint(duration);
						RefreshUI();
					}
				}
				// Starts a turn for currentUnit whether it was just chosen or kept from an earlier
				// frame.
				this.CoroutineProcessor.StartCoroutine(StartTurnCoroutine());
			}
		}
		/// <summary>
		/// Runs every unfinished cycle script to completion, one by one, before deciding how the
		/// turn is played. A dying unit has its AP zeroed and finishes at once. A controlled unit
		/// gets a CommandTurn; any other unit gets an AITurn. All three paths end in OnFinishTurn.
		/// </summary>
		System.Collections.IEnumerator StartTurnCoroutine() {
			currentUnit.StartTurn();
			foreach (var it in cycleScripts) {
				if (it.Finished) {
					continue;
				}
				var script = new ScriptTask(it, UI);
				script.Start();
				while (!script.Finished) {
					yield return null;
				}
			}
			if (currentUnit.Dying) {
				currentUnit.ActionPoint = 0;
				OnFinishTurn(currentUnit);
			} else if (currentUnit.UnderControll) {
				turn = new Battles.CommandTurn(OnFinishTurn, currentUnit);
			} else {
				turn = new Battles.AITurn(OnFinishTurn, currentUnit, false, false);
			}
		}
		/// <summary>
		/// Settles the field after a reaction: normalizes units, refreshes cell effects, checks for
		/// destroyed units, normalizes again and recomputes ZOC.
		/// </summary>
		public System.Collections.IEnumerator FinishReactionCoroutine(Battles.Unit unit) {
			yield return unitManager.NormalizeUnitsCoroutine();
			battleField.RefreshCellStateEffect();
			yield return CheckDestroyCoroutine(unit);
			yield return unitManager.NormalizeUnitsCoroutine();
			RefreshZoc();
		}
		/// <summary>
		/// Follows the same settling order as FinishReactionCoroutine, and also resets the camera
		/// scale first.
		/// </summary>
		public System.Collections.IEnumerator OnFinishedActionCoroutine(Battles.Action action) {
			EyeTarget.ScaleTo(1);
			yield return unitManager.NormalizeUnitsCoroutine();
			battleField.RefreshCellStateEffect();
			yield return CheckDestroyCoroutine(action.Unit);
			yield return unitManager.NormalizeUnitsCoroutine();
			RefreshZoc();
		}
		/// <summary>
		/// Clears turn before starting the finish coroutine. Update stays blocked until that
		/// coroutine ends and then selects the next unit.
		/// </summary>
		void OnFinishTurn(Battles.Unit unit) {
			turn = null;
			this.CoroutineProcessor.StartCoroutine(FinishTurnCoroutine(unit));
		}
		/// <summary>
		/// Applies end-of-turn effects in a fixed order: cell damage, cell heal, poison,
		/// regenerate, dying processing, then treasure and soul detection. Each effect that runs is
		/// followed by a destruction check. The unit is tested again before each step because a
		/// destroyed Unity object evaluates as false.
		/// </summary>
		System.Collections.IEnumerator FinishTurnCoroutine(Battles.Unit unit) {
			if (unit) {
				unit.FinishTurn();
			}
			EyeTarget.ScaleTo(1);
			yield return unitManager.NormalizeUnitsCoroutine();
			battleField.RefreshCellStateEffect();
			yield return CheckDestroyCoroutine(unit);
			if (unit) {
				var enumerator = Battles.CellEffect.TryExecuteDamageCoroutine(unit);
				if (enumerator != null) {
					yield return enumerator;
					yield return CheckDestroyCoroutine(null);
				}
			}
			if (unit) {
				var enumerator = Battles.CellEffect.TryExecuteHealCoroutine(unit);
				if (enumerator != null) {
					yield return enumerator;
					yield return CheckDestroyCoroutine(null);
				}
			}
			if (unit) {
				var enumerator = Battles.PoisonDamage.TryExecuteCoroutine(unit);
				if (enumerator != null) {
					yield return enumerator;
					yield return CheckDestroyCoroutine(null);
				}
			}
			if (unit) {
				var enumerator = Battles.Regenerate.TryExecuteCoroutine(unit);
				if (enumerator != null) {
					yield return enumerator;
					yield return CheckDestroyCoroutine(null);
				}
			}
			// A true result runs the destruction check even if no enumerator was returned.
			if (unit && Battles.ProcessDyingTurn.TryExecuteCoroutine(unit, out var dyingEnumerator)) {
				if (dyingEnumerator != null) {
					yield return dyingEnumerator;
				}
				yield return CheckDestroyCoroutine(null);
			}
			if (unit) {
				{
					var enumerator = Battles.DetectTreasure.TryExecuteCoroutine(unit);
					if (enumerator != null) {
						yield return enumerator;
					}
				}
				{
					var enumerator = Battles.DetectSoul.TryExecuteCoroutine(unit);
					if (enumerator != null) {
						yield return enumerator;
					}
				}
			}
			yield return unitManager.NormalizeUnitsCoroutine();
			RefreshZoc();
		}
		/// <summary>
		/// Gives the unfinished cycle scripts one pass before the destruction check and one after
		/// it, each script running to completion. The end-of-turn effects pass null as the unit.
		/// </summary>
		System.Collections.IEnumerator CheckDestroyCoroutine(Battles.Unit unit) {
			foreach (var it in cycleScripts) {
				if (it.Finished) {
					continue;
				}
				var script = new ScriptTask(it, UI);
				script.Start();
				while (!script.Finished) {
					yield return null;
				}
			}
			yield return Battles.CheckDestroy.ExecuteCoroutine(unit, unitManager.Units);
			foreach (var it in cycleScripts) {
				if (it.Finished) {
					continue;
				}
				var script = new ScriptTask(it, UI);
				script.Start();
				while (!script.Finished) {
					yield return null;
				}
			}
		}
		/// <summary>
		/// For every unit except ignoreUnit, computes Land distances from its cell with unlimited
		/// range and uniform cost, and adds 1 divided by the distance to each cell. Example: a cell
		/// 2 steps from one unit and 4 from another scores 0.5 + 0.25 = 0.75.
		/// </summary>
		public double[,] CreateHeatMap(Battles.Unit ignoreUnit) {
			var heatMap = new double[battleField.Width, battleField.Height];
			foreach (var unit in AllUnits) {
				if (unit == ignoreUnit) {
					continue;
				}
				var distanceMap = ComputeCellDistance(unit.position.x, unit.position.y, int.MaxValue, int.MaxValue, int.MaxValue, true, false, unit.Party, CellTypes.Land, CellTypes.Land, 0);
				foreach (var it in distanceMap.Distances) {
					heatMap[it.Key.x, it.Key.y] += 1 / it.Value;
				}
			}
			return heatMap;
		}
		/// <summary>
		/// The area's maximum comes from the ability and the attacker's 射程 status. For attacks, the
		/// attacker is removed unless the 自傷 factor is present, and with 敵味方識別 every other unit of
		/// the attacker's party is removed as well.
		/// </summary>
		public List<Battles.Unit> ComputeAbilityTargets(int x, int y, UnitAttackStatus attacker, out HashSet<Point2> area) {
			area = battleField.ComputeRange(x, y, attacker.ability.area.Min, attacker.ability.area.GetMax(attacker.status.FinalStatus[StatusType.射程]), attacker.ability.area.Type, attacker.unit);
			var ret = FindUnits(area);
			if (attacker.ability.Type == EngageAbilityType.Attack) {
				if ((attacker.status.AttackStatus.Factors & FactorTypes.自傷) == 0) {
					ret.Remove(attacker.unit);
				}
				if ((attacker.status.AttackStatus.Factors & FactorTypes.敵味方識別) != 0) {
					ret.RemoveAll(a => a != attacker.unit && a.Party == attacker.unit.Party);
				}
			}
			return ret;
		}
		/// <summary>
		/// Built once from the field cells and reused. Each call rewrites the board's ranges,
		/// stoppable types, direction costs and every cell's cost or disabled state before
		/// computing.
		/// </summary>
		Battles.Board boardCache;
		public DistanceMap<Point2> ComputeCellDistance(int x, int y, int range, int upRange, int downRange, bool ignoreCost, bool ignoreEnemy, PartyType subjectParty, CellTypes traversableCellTypes, CellTypes stoppableCellTypes, CellTypes properCellTypes) {
			if (boardCache is null) {
				boardCache = new Battles.Board(battleField.Cells);
			}
			var board = boardCache;
			board.StoppableCellTypes = stoppableCellTypes;
			board.UpRange = upRange;
			board.DownRange = downRange;
			if (board.DirectionCostMap == null) {
				board.DirectionCostMap = new Dictionary<Point2, double>();
			} else {
				board.DirectionCostMap.Clear();
			}
			// Each cell is either given a cost, a flat 1 when ignoreCost is set, or disabled when
			// its move type shares no bit with traversableCellTypes.
			for (int i = 0; i < battleField.Width; i++) {
				for (int j = 0; j < battleField.Height; j++) {
					if ((battleField.Cells[i, j].MoveType & traversableCellTypes) != 0) {
						board.SetCost(i, j, ignoreCost ? 1 : battleField.Cells[i, j].GetCost(subjectParty, properCellTypes));
					} else {
						board.Disable(i, j);
					}
				}
			}
			// Living units of other parties block their cells; units of the subject's own party do
			// not block.
			if (!ignoreEnemy) {
				foreach (var unit in unitManager.Units) {
					if (unit.Party != subjectParty && !unit.Dying) {
						board.Disable(unit.position.x, unit.position.y);
					}
				}
			}
			return board.ComputeDistancesFrom(new Point2(x, y), range);
		}
		/// <summary>
		/// Has three modes. NearFriend offers stoppable in-bounds cells next to any unit of the
		/// same party, including the mover. Teleport offers stoppable cells within a plain distance
		/// range. Every other type uses pathfinding, and Cross limits the result to the pivot's row
		/// or column. Only pathfinding returns a distanceMap; the others set it to null.
		/// </summary>
		public HashSet<Point2> ComputeMoveRange(out DistanceMap<Point2> distanceMap, Battles.Unit unit, MoveAbility ability) {
			var status = unit.ComputeStatus();
			var selectableCells = status.StoppableCellTypes;
			var moveRange = new HashSet<Point2>();
			if (ability.RangeType == MoveRangeType.NearFriend) {
				distanceMap = null;
				foreach (var it in AllUnits) {
					if (it.Party == unit.Party) {
						foreach (var dir in Point2.Directions) {
							var target = it.position + dir;
							if (target.x >= 0 && target.x < battleField.Width && target.y >= 0 && target.y < battleField.Height
								&& (battleField.Cells[target.x, target.y].MoveType & selectableCells) != 0) {
								moveRange.Add(target);
							}
						}
					}
				}
			} else {
				// For example, a move status of 4 with RangeOffset 1 gives range 5; the up and
				// down ranges use the same offset.
				var range = status.FinalStatus[StatusType.移動] + ability.RangeOffset;
				if (ability.RangeType == MoveRangeType.Teleport) {
					distanceMap = null;
					moveRange.UnionWith(battleField.ComputeRange(unit.position.x, unit.position.y, 0, range, AreaType.Distance, unit).Where(a => (battleField.Cells[a.x, a.y].MoveType & selectableCells) != 0));
				} else {
					var upRange = status.FinalStatus[StatusType.上方移動] + ability.RangeOffset;
					var downRange = status.FinalStatus[StatusType.下方移動] + ability.RangeOffset;
					distanceMap = ComputeCellDistance(unit.position.x, unit.position.y, range, upRange, downRange, ability.IgnoreCellCost || status.IgnoreCellCost, ability.AcrossEnemy,
						unit.Party, status.StoppableCellTypes | ability.TraversableCellTypes | status.TraversableCellTypes | status.ProperCellTypes, status.StoppableCellTypes, status.ProperCellTypes | ability.ProperCellTypes);
					foreach (var it in distanceMap.Distances) {
						if ((battleField.Cells[it.Key.x, it.Key.y].MoveType & selectableCells) == 0) {
							continue;
						}
						switch (ability.RangeType) {
							case MoveRangeType.Default:
								break;
							case MoveRangeType.Cross:
								if (it.Key.x != distanceMap.Pivot.x && it.Key.y != distanceMap.Pivot.y) {
									continue;
								}
								break;

							default:
								break;
						}
						// A value of 0 is the starting cell, so it is excluded, as is anything
						// beyond range.
						if (it.Value > 0 && it.Value <= range) {
							moveRange.Add(it.Key);
						}
					}
				}
			}
			// Removes every occupied cell, including allied cells the path was allowed to cross.
			foreach (var it in unitManager.Units) {
				moveRange.Remove(it.position);
			}
			return moveRange;
		}
		public List<Battles.Unit> AllUnits => unitManager.Units;
		public Battles.Unit FindUnit(int x, int y) => unitManager.Find(x, y);
		public Battles.Unit FindUnit(ShellType shell) => unitManager.Units.Find(a => a.Ghost.Shell.ShellType == shell);
		public List<Battles.Unit> FindUnits(string tag) {
			var cells = BattleField.Tags[tag];
			return unitManager.Units.Where(a => cells.Contains(a.position)).ToList();
		}
		public List<Battles.Unit> FindUnits(HashSet<Point2> area) => unitManager.FindUnits(area);
		/// <summary>
		/// After removing and destroying the unit, recomputes ZOC and the turn-order preview so
		/// neither still includes it.
		/// </summary>
		public void RemoveUnit(Battles.Unit unit) {
			unitManager.Units.Remove(unit);
			Destroy(unit.gameObject);
			RefreshZoc();
			RefreshUI();
		}
		/// <summary>
		/// Only enemy guests receive EnemyLevelOffset; for example, level 10 with offset 2 is
		/// created at level 12.
		/// </summary>
		public Battles.Unit CreateGuestUnit(PartyType party, int x, int y, Shell shell, int level, float angle) {
			if (party == PartyType.Enemy) {
				level += EnemyLevelOffset;
			}
			var ret = unitManager.CreateGuest(party, x, y, shell, level);
			ret.transform.parent = transform;
			ret.SetAngle(angle);
			RefreshZoc();
			RefreshUI();
			return ret;
		}
		public Battles.Unit CreateUnit(PartyType party, int x, int y, Ghost ghost) {
			var ret = unitManager.Create(party, x, y, ghost);
			ret.transform.parent = transform;
			// Newly created units face the center of the field.
			ret.LookAt(Battles.StageUtil.GetBounds(battleField.Width, battleField.Height).center);
			RefreshZoc();
			RefreshUI();
			return ret;
		}
		public void SetCurrentUnit(Battles.Unit unit) {
			UI.SetCurrentUnit(unit);
		}
		public Battles.UnitSummaryWindow UnitSummaryWindow => UI.UnitSummaryWindow;
		public Battles.SelectAbility SelectAbilityWindow => UI.SelectAbilityWindow;

		bool finished = false;
		/// <summary>
		/// In simulation only the callback is invoked, with no rewards given. On a win, the dropped
		/// money and articles plus the stage rewards are added, and unlock points go to the
		/// summoner's current job and to each non-null battle slave's job. UI.Finish receives only
		/// the stage's RewardMoney, not DroppedMoney.
		/// </summary>
		public void Finish(bool succeeded) {
			// Eventから呼ばれる可能性が有るため、二重呼び出しのガードを行う。
			if (finished) {
				return;
			}
			finished = true;

			if (IsSimulate) {
				Callback(succeeded ? BattleResultType.Win : BattleResultType.Lose);
			} else if (succeeded) {
				GameData.Instance.Money += DroppedMoney;
				foreach (var it in DroppedArticles) {
					GameData.Instance.AddArticle(it, 1);
				}
				GameData.Instance.Money += Stage.StartScript.RewardMoney;
				var rewardArticles = Stage.StartScript.RewardArticles;
				if (rewardArticles != null) {
					foreach (var it in rewardArticles) {
						GameData.Instance.AddArticle(it, 1);
					}
				}
				if (Stage.StartScript.RewardUnlockAbilityPoint > 0) {
					GameData.Instance.Summoner.UnlockAbilityPoints[GameData.Instance.Summoner.Job] += Stage.StartScript.RewardUnlockAbilityPoint;
					foreach (var it in GameData.Instance.BattleSlaves) {
						if (it != null) {
							it.UnlockAbilityPoints[it.Job] += Stage.StartScript.RewardUnlockAbilityPoint;
						}
					}
				}
				UI.Finish(succeeded, Stage.StartScript.RewardMoney, Stage.StartScript.RewardUnlockAbilityPoint, rewardArticles, Callback);
			} else {
				UI.Finish(succeeded, 0, 0, null, Callback);
			}
		}
		/// <summary>
		/// Used when a demo stage's scripts end: the screen fades out and the battle then reports
		/// Win.
		/// </summary>
		void Halt() {
			Fade.Instance.FadeOut(
				() => {
					Callback(BattleResultType.Win);
				}
			);
		}
		public void CreateEffect(GameObject prefab) {
			var effect = Instantiate(prefab, Battles.StageUtil.GetBounds(battleField.Width, battleField.Height).center, Quaternion.identity, this.transform);
		}
		public Battles.BattleFieldClickEvent FieldClickEvent => UI.BattleFieldClickEvent;
		public RectTransform AbilityCastWindowRoot => UI.AbilityCastNameWindowRoot;
		public Battles.GuideWindow GuideWindow => UI.GuideWindow;
		TalkSystem TalkSystem => UI.TalkSystem;
		public LetterBox LetterBox => UI.LetterBox;
		public Battles.TotalDamageView TotalDamageView => UI.TotalDamageView;
		/// <summary>
		/// In simulation the view is skipped, but the callback is still invoked so the caller can
		/// continue.
		/// </summary>
		public void ShowRewardView(IntDictionary<Battles.Unit> exp, IntDictionary<Battles.Unit> previousLevel, Battles.Unit[] units, int money, Article[] drops, Action callback) {
			if (IsSimulate) {
				callback?.Invoke();
			} else {
				UI.CreateRewardView(exp, previousLevel, units, money, drops, AutoMode, callback);
			}
		}
		public void ShowRewardView(string headerMessage, string footerMessage1, string footerMessage2, int currentMoney, IEnumerable<Article> currentArticles, Action callback) {
			if (IsSimulate) {
				callback?.Invoke();
			} else {
				UI.CreateRewardView(null, null, null, currentMoney, currentArticles?.ToArray(), AutoMode, callback, headerMessage, footerMessage1, footerMessage2);
			}
		}
		/// <summary>
		/// Unlike the two ShowRewardView overloads, this does not check IsSimulate.
		/// </summary>
		public void ShowClearRewardView(int money, int rewardUnlockAbilityPoint, Article[] drops, Action callback) {
			UI.CreateClearRewardView(money, rewardUnlockAbilityPoint, drops, callback);
		}
		/// <summary>
		/// Marks every cell that is in the ZOC of either party.
		/// </summary>
		public Battles.ActiveCells CreateZocCellObject() {
			var zoc = Battles.BattleResource.Instance.CreateActiveCells();
			var cells = new List<Point2>();
			for (int i = 0; i < battleField.Width; i++) {
				for (int j = 0; j < battleField.Height; j++) {
					if (battleField.Cells[i, j].GetZoc(PartyType.Friend) || battleField.Cells[i, j].GetZoc(PartyType.Enemy)) {
						cells.Add(new Point2(i, j));
					}
				}
			}
			zoc.Set(cells, Battles.ActiveCells.Layer.Zoc);
			zoc.SetColor(ColorTheme.ZocCell);
			return zoc;
		}
		/// <summary>
		/// Clears ZOC on all cells, then each living unit with a positive Zoc status marks the
		/// cells within that distance for its own party; for example, Zoc 1 marks the unit's cell
		/// and the cells around it.
		/// </summary>
		public void RefreshZoc() {
			for (int i = 0; i < battleField.Cells.GetLength(0); i++) {
				for (int j = 0; j < battleField.Cells.GetLength(1); j++) {
					battleField.Cells[i, j].ResetZoc();
				}
			}
			foreach (var unit in AllUnits) {
				if (unit.Dying) {
					continue;
				}
				var zoc = unit.ComputeStatus().Zoc;
				if (zoc > 0) {
					var area = battleField.ComputeRange(unit.position.x, unit.position.y, 0, zoc, AreaType.Distance, null);
					foreach (var it in area) {
						battleField.Cells[it.x, it.y].SetZoc(unit.Party);
					}
				}
			}
		}
		public Battles.UnitText CreateWorldText(Vector3 pos, string message, Color color, params string[] subMessages) {
			return UI.CreateWorldText(pos, message, color, subMessages);
		}
		public Gauge CreateLifeGauge(GameObject unit) {
			return UI.CreateGauge(unit);
		}
		/// <summary>
		/// The damage is scaled by the element boost times the factor boost and truncated, so 30
		/// with a boost of 1.5 gives 45, labelled Weak. If the result is 0 or less, nothing
		/// happens. Unlike the heal, this does not move the camera.
		/// </summary>
		public static System.Collections.IEnumerator ExecuteSingleDamageCoroutine(Battles.Unit unit, int damageValue, ElementTypes elements, FactorTypes factors) {
			var unitStatus = unit.ComputeStatus();
			var boost = unitStatus.GetDefenseElementsBoost(elements) * unitStatus.GetDefenseFactorsBoost(factors);
			damageValue = (int)(damageValue * boost);
			if (damageValue > 0) {
				Battles.EffectiveType effectiveType;
				if (boost < 1) {
					effectiveType = Battles.EffectiveType.Resist;
				} else if (boost > 1) {
					effectiveType = Battles.EffectiveType.Weak;
				} else {
					effectiveType = Battles.EffectiveType.Normal;
				}
				var damage = new Battles.Damage(Battles.DamageType.Damage, damageValue, Battles.DamageResultType.Success, Battles.Critical.Fail, effectiveType, false);
				var damages = new Dictionary<Battles.Unit, List<Battles.Damage>>();
				damages.Add(unit, new List<Battles.Damage> { damage });
				var result = new Battles.DamageResult(damages, false);
				result.SetBeforeLife();
				unit.ExecuteDamage(damageValue);
				result.SetAfterLife();
				result.CreateDamageLabel(0);
				yield return result.TryCreateGaugeAnimation();
			}
		}
		/// <summary>
		/// Moves the camera to the unit, applies the heal, records life before and after, and waits
		/// for the gauge animation. A non-positive value does nothing.
		/// </summary>
		public System.Collections.IEnumerator ExecuteSingleHealCoroutine(Battles.Unit unit, int healValue) {
			if (healValue > 0) {
				EyeTarget.MoveTo(unit.PivotPosition);
				var damage = new Battles.Damage(Battles.DamageType.Heal, healValue, Battles.DamageResultType.Success, Battles.Critical.Fail, Battles.EffectiveType.Normal, false);
				var damages = new Dictionary<Battles.Unit, List<Battles.Damage>>();
				damages.Add(unit, new List<Battles.Damage> { damage });
				var result = new Battles.DamageResult(damages, false);
				result.SetBeforeLife();
				unit.ExecuteHeal(healValue);
				result.SetAfterLife();
				result.CreateDamageLabel(0);
				yield return result.TryCreateGaugeAnimation();
			}
		}
		/// <summary>有効なユニットの位置指定かどうかを返します。</summary>
		public bool IsUnitLaunchableCell(int x, int y) {
			// A launchable cell needs the Land bit and must not be occupied by any unit.
			if ((battleField.Cells[x, y].MoveType & CellTypes.Land) == 0) {
				return false;
			}
			if (unitManager.Find(x, y)) {
				return false;
			}
			return true;
		}

		bool finishedStartScript = false;
		/// <summary>
		/// Stays null until Update first has to advance time.
		/// </summary>
		float? baseAgility = null;
		public bool AutoMode { get; private set; }
		/// <summary>
		/// If a player command turn is in progress, it is replaced with an AI turn generated from
		/// it, and the ability window is hidden. AutoMode is also passed to the reward views.
		/// </summary>
		public void EnableAutoMode() {
			AutoMode = true;
			if (turn is Battles.CommandTurn commandTurn) { // 行動中なら本来のプレイヤー投下中止、AIにバトンタッチする
				turn = commandTurn.GenerateAITurn();
				SelectAbilityWindow.gameObject.SetActive(false);
			}
			UI.ShowAutoModeLabel();
		}
		/// <summary>
		/// Only clears the flag and the label; an AI turn that is already running continues.
		/// </summary>
		public void DisableAutoMode() {
			AutoMode = false;
			UI.HideAutoModeLabel();
		}
	}
}
