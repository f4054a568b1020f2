/*
 * Runs one AI unit's turn as a series of passes, and each pass chooses one scheme and performs it.
 * Process does most of its work on a background coroutine thread. Ready filters the usable
 * abilities and caches their expected engagement scores. Every reachable cell is then tried by
 * setting the unit's position to it for a while, CollectTargetCell scores the target cells, and
 * SchemeManager keeps the best Scheme as ranked by Priority. On the Unity thread the chosen move,
 * engage action or summon is animated and executed, and OnFinishedProcess then either reports the
 * turn finished or calls Start for another pass.
 */
using System.Collections.Generic;
using System.Linq;

namespace TORVAVIA.Battles {
	public partial class AITurn : ActionTurn {
		/// <summary>
		/// Expected engage results keyed by ability, then by target unit, then by relative
		/// position. Ready rebuilds it and CollectTargetCell reads it. CollectTargetCell indexes it
		/// by ability directly, so every ability it scores must have been cached by Ready first.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<EngageAbility, System.Collections.Generic.Dictionary<Unit, System.Collections.Generic.Dictionary<Battles.RelativePosition, EngageExpectation>>> engageResultsCache;
		/// <summary>
		/// Recoil score per ability, taken from its UnitAttackStatus and added to the score of
		/// every target cell in CollectTargetCell.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<EngageAbility, float> recoilScoreCache;
		/// <summary>
		/// Abilities that use an action point go in the major list and the others in the minor
		/// list; Ready fills both on every pass.
		/// </summary>
		private readonly System.Collections.Generic.List<ActiveEngageAbility> usableMajorAbilities;
		private readonly System.Collections.Generic.List<ActiveEngageAbility> usableMinorAbilities;
		private readonly System.Collections.Generic.List<SummonAbility> usableSummonAbilities;
		/// <summary>
		/// Stores the flags carried over from an earlier pass and begins processing at once, so
		/// constructing an AITurn starts the unit's action.
		/// </summary>
		public AITurn(System.Action<Battles.Unit> onFinishedCallback, Unit unit, bool moved = false, bool usedMajorActionAbility = false) {
			this.moved = moved;
			this.usedMajorActionAbility = usedMajorActionAbility;
			this.Unit = unit;
			OnFinishedCallback = onFinishedCallback;
			usableMajorAbilities = new List<ActiveEngageAbility>();
			usableMinorAbilities = new List<ActiveEngageAbility>();
			usableSummonAbilities = new List<SummonAbility>();
			engageResultsCache = new Dictionary<EngageAbility, Dictionary<Unit, Dictionary<RelativePosition, EngageExpectation>>>();
			recoilScoreCache = new Dictionary<EngageAbility, float>();
			Start();
		}
		/// <summary>
		/// Hands Process to TaskManager as an async coroutine. Process jumps to the Unity thread
		/// for its UI calls, then back again for the search.
		/// </summary>
		private void Start() {
			TaskManager.Instance.StartCoroutineAsync(Process());
		}
		/// <summary>
		/// Rebuilds the ability lists and caches from the unit's current status. An ability is
		/// dropped if the shell's AI use limit is reached, if IsEnable rejects it for the current
		/// moved and major-action flags, or if a matching AIAbilitySetting fails Judge at the
		/// current normalized HP. The abilities that remain are sorted into the summon, major and
		/// minor lists.
		/// </summary>
		private void Ready() {
			usableMajorAbilities.Clear();
			usableMinorAbilities.Clear();
			usableSummonAbilities.Clear();

			UnitStatus status = this.Unit.ComputeStatus();
			float normalizedHP = this.Unit.GetNormalizedHP(status);
			foreach (IActionAbility actionAbility in status.Abilities.OfType<IActionAbility>()) {
				// With no map, or with an ability missing from the map, there is no use limit.
				// Example: a limit of 2 with 2 uses recorded skips the ability.
				var usableCountMap = this.Unit.Ghost.Shell.AbilityUsableCountByAIMap;
				if (usableCountMap != null) {
					int usedCount = this.Unit.UsedCounts[actionAbility];
					int usableCount;
					if (usableCountMap.TryGetValue(actionAbility, out usableCount) && usedCount >= usableCount) {
						continue;
					}
				}
				if (!actionAbility.IsEnable(this.Unit, moved, usedMajorActionAbility)) {
					continue;
				}

				Ability ability = actionAbility as Ability;
				if (this.Unit.Ghost.Shell.AIAbilitySettings != null) {
					bool allowed = true;
					// Only settings whose Ability equals this ability are checked, and any one
					// failing Judge excludes it.
					foreach (Shell.AIAbilitySetting setting in this.Unit.Ghost.Shell.AIAbilitySettings) {
						if (setting.Ability == ability && !setting.Judge(normalizedHP)) {
							allowed = false;
							break;
						}
					}
					if (!allowed) {
						continue;
					}
				}

				SummonAbility summonAbility = actionAbility as SummonAbility;
				if (summonAbility) {
					usableSummonAbilities.Add(summonAbility);
				} else {
					ActiveEngageAbility engageAbility = actionAbility as ActiveEngageAbility;
					if (engageAbility) {
						if (engageAbility.UseActionPoint) {
							usableMajorAbilities.Add(engageAbility);
						} else {
							usableMinorAbilities.Add(engageAbility);
						}
					}
				}
			}

			// A Chicken unit keeps only Wait-type major abilities, so it can do nothing but wait,
			// with an optional move first.
			if (this.Unit.AIMode == AIMode.Chicken) {
				usableSummonAbilities.Clear();
				usableMinorAbilities.Clear();
				usableMajorAbilities.RemoveAll(a => a.Type != EngageAbilityType.Wait);
			}

			engageResultsCache.Clear();
			recoilScoreCache.Clear();
			// Skips an ability that is already cached, so a repeated entry doesn't make
			// Dictionary.Add throw on a duplicate key.
			foreach (ActiveEngageAbility ability in usableMajorAbilities.Concat(usableMinorAbilities)) {
				if (engageResultsCache.ContainsKey(ability)) {
					continue;
				}
				var attackStatus = new UnitAttackStatus(this.Unit, ability);
				var results = EngageExpectation.CreateCache(attackStatus, this.Unit.Battle.AllUnits);
				engageResultsCache.Add(ability, results);
				recoilScoreCache.Add(ability, attackStatus.RecoilScore);
			}
		}
		private System.Collections.IEnumerator Process() {
			yield return CielaSpike.Ninja.JumpToUnity;
			this.Unit.Battle.SetCurrentUnit(this.Unit);
			this.Unit.Battle.CurrentUnitMarker.Show(this.Unit);
			this.Unit.Battle.UnitSummaryWindow.SetSubject(this.Unit);
			this.Unit.Battle.EyeTarget.MoveTo(this.Unit.PivotPosition);
			// The start time feeds the minimum one-second pause before acting, so the background
			// search counts toward that second.
			float processStartedTime = UnityEngine.Time.realtimeSinceStartup;
			yield return CielaSpike.Ninja.JumpBack;

			Ready();

			// Each foe starts at 0. オトリ adds 2 and ステルス subtracts 2, so a foe with both stays at
			// 0. In SchemeList.TryAdd these values decide between foe-targeting schemes before
			// their score is compared.
			var foePriorities = new Dictionary<Unit, int>();
			foreach (Unit foe in this.Unit.Battle.AllUnits) {
				if (this.Unit.Party == foe.Party) {
					continue;
				}
				foePriorities.Add(foe, 0);
				UnitStatus foeStatus = foe.ComputeStatus();
				if ((foeStatus.SpecialPowerTypes & SpecialPowerTypes.オトリ) != 0) {
					foePriorities[foe] += 2;
				}
				if ((foeStatus.SpecialPowerTypes & SpecialPowerTypes.ステルス) != 0) {
					foePriorities[foe] -= 2;
				}
			}

			switch (this.Unit.Ghost.Shell.AITargetFoeType) {
			case AITargetFoeType.All:
				break;
			// Adds 1 to every foe tied for the shortest right-angled route distance in doubled
			// coordinates. Example: with distances 4, 4 and 6, both foes at distance 4 are raised.
			// Dying foes are counted here.
			case AITargetFoeType.Nearest: {
					Point2 unitCell = this.Unit.Battle.BattleField.GetDoubledPosition(this.Unit.position);
					var foeDistances = new Dictionary<Unit, int>();
					foreach (Unit foe in this.Unit.Battle.AllUnits) {
						if (this.Unit.Party == foe.Party) {
							continue;
						}
						Point2 foeCell = this.Unit.Battle.BattleField.GetDoubledPosition(foe.position);
						foeDistances.Add(foe, Point2.GetRightAngledRouteDistance(unitCell, foeCell));
					}
					if (foeDistances.Count > 0) {
						int nearest = foeDistances.Values.Min();
						foreach (var pair in foeDistances) {
							if (pair.Value == nearest) {
								foePriorities[pair.Key]++;
							}
						}
					}
					break;
				}
			}

			List<MoveAbility> moveAbilities;
			Dictionary<Point2, MoveAbility> reachableRange;
			// After a move, the current cell is the only candidate and there are no move
			// abilities, so ComputePositionPriority returns all zeros.
			if (!moved) {
				reachableRange = this.Unit.ComputeReachableRange(out moveAbilities);
			} else {
				moveAbilities = new List<MoveAbility>();
				reachableRange = new Dictionary<Point2, MoveAbility>();
			}
			// The current cell is always a candidate. Its null MoveAbility marks staying put, and
			// it also keeps that cell out of the highlighted move cells later.
			reachableRange[this.Unit.position] = null;

			bool chicken = this.Unit.AIMode == AIMode.Chicken;

			// Only living foes count. With none left the distance is 0, so the unit never counts
			// as far. Example: with 移動 4 and the nearest foe 10 away, 10 > 8 makes farFromFoes
			// true.
			int nearestFoeDistance = this.Unit.Battle.AllUnits
				.Where(a => a.Party != this.Unit.Party && !a.Dying)
				.Select(a => Cell.GetDistance(
					a.position, this.Unit.Battle.BattleField.Cells[a.position.x, a.position.y].HalfUp,
					this.Unit.position, this.Unit.Battle.BattleField.Cells[this.Unit.position.x, this.Unit.position.y].HalfUp))
				.DefaultIfEmpty(0)
				.Min();
			bool farFromFoes = nearestFoeDistance > this.Unit.ComputeStatus().FinalStatus[StatusType.移動] * 2;

			// Approach values are higher near foes, at 1/distance. The retreat map takes their
			// reciprocal, so it grows with distance. Cells with no reachable foe stay 0 in both
			// maps.
			double[,] approachPriorities = ComputePositionPriority(reachableRange, moveAbilities, this.Unit);
			var retreatPriorities = new double[approachPriorities.GetLength(0), approachPriorities.GetLength(1)];
			for (int x = 0; x < retreatPriorities.GetLength(0); x++) {
				for (int y = 0; y < retreatPriorities.GetLength(1); y++) {
					if (approachPriorities[x, y] != 0d) {
						retreatPriorities[x, y] = 1d / approachPriorities[x, y];
					}
				}
			}

			double[,] positionPrioritiesWhenWait;
			double[,] positionPrioritiesWhenAction;
			// Chicken always uses the retreat map. An Attacker, or a unit that hasn't used its
			// major action, uses the approach map for Wait and uses approach for other actions
			// only when far from foes. Any other unit uses the farFromFoes choice for both.
			if (chicken) {
				positionPrioritiesWhenWait = retreatPriorities;
				positionPrioritiesWhenAction = retreatPriorities;
			} else if (this.Unit.Role == RoleType.Attacker || !usedMajorActionAbility) {
				positionPrioritiesWhenWait = approachPriorities;
				positionPrioritiesWhenAction = farFromFoes ? approachPriorities : retreatPriorities;
			} else {
				positionPrioritiesWhenWait = farFromFoes ? approachPriorities : retreatPriorities;
				positionPrioritiesWhenAction = positionPrioritiesWhenWait;
			}

			var schemeManager = new SchemeManager();
			Point2 originalPosition = this.Unit.position;
			// Each reachable cell is evaluated with Unit.position set to it, because range,
			// targets and relative positions all read the unit's position. The real position is
			// restored after the loop.
			foreach (var reachable in reachableRange) {
				this.Unit.position = reachable.Key;
				bool stayed = this.Unit.position == originalPosition;

				foreach (Scheme candidate in CollectAbility(usableMajorAbilities, foePriorities)) {
					var ability = (ActiveEngageAbility)candidate.useAbility;
					// In WaitMode, Wait and Support abilities are considered only at the original
					// cell.
					if (this.Unit.WaitMode && !stayed
						&& (ability.Type == EngageAbilityType.Wait || ability.Type == EngageAbilityType.Support)) {
						continue;
					}

					double positionPriority;
					// Acting without moving gets double.MaxValue. So when score and MP cost tie,
					// the unit acts in place rather than moving. Wait instead ranks cells by the
					// wait map.
					if (ability.Type == EngageAbilityType.Wait) {
						positionPriority = positionPrioritiesWhenWait[this.Unit.position.x, this.Unit.position.y];
					} else if (!moved && stayed) {
						positionPriority = double.MaxValue;
					} else {
						positionPriority = positionPrioritiesWhenAction[this.Unit.position.x, this.Unit.position.y];
					}
					var priority = new Priority(this.Unit, this.Unit.position.x, this.Unit.position.y, positionPriority, candidate.score, candidate.useAbility.MPCost);
					schemeManager.TryAdd(priority, candidate);
				}

				// In WaitMode, summons are considered only at the original cell, as with Wait and
				// Support.
				if (!this.Unit.WaitMode || stayed) {
					Scheme summonScheme;
					if (SelectSummonAbility(out summonScheme, this.Unit, usableSummonAbilities)) {
						double positionPriority;
						if (!moved && stayed) {
							positionPriority = double.MaxValue;
						} else {
							positionPriority = positionPrioritiesWhenAction[this.Unit.position.x, this.Unit.position.y];
						}
						var priority = new Priority(this.Unit, this.Unit.position.x, this.Unit.position.y, positionPriority, summonScheme.score, summonScheme.useAbility.MPCost);
						schemeManager.TryAdd(priority, summonScheme);
					}
				}
			}
			// The real position has to be back in place here, because the minor ability search and
			// the move check below both compare against it.
			this.Unit.position = originalPosition;

			List<Scheme> choices = schemeManager.BuildChoices();
			// When every best major choice has zero power, minor abilities flagged 熱血系 are
			// excluded below.
			bool majorAbilityPowersAreZero = choices.All(a => a.useAbility.PowerIsZero);

			yield return CielaSpike.Ninja.JumpToUnity;
			// Choice draws from UnityEngine.Random, so it runs on the Unity thread.
			Scheme scheme = schemeManager.Choice();
			yield return CielaSpike.Ninja.JumpBack;

			// Minor abilities are scored only at the real position. Each must fit in the MP left
			// after the chosen major's cost and must have a positive score, and all get a position
			// priority of 0. If any qualifies, the minor scheme replaces the major one for this
			// pass. Its moveCell is the current cell, so no move happens.
			if (usableMinorAbilities.Count > 0) {
				var minorSchemeManager = new SchemeManager();
				int usableMP = this.Unit.MPCount - scheme.useAbility.MPCost;
				IEnumerable<ActiveEngageAbility> allowedMinorAbilities = usableMinorAbilities.Where(a => a.MPCost <= usableMP);
				if (majorAbilityPowersAreZero) {
					// An ability is excluded only when every 熱血系 bit is set in its mask.
					allowedMinorAbilities = allowedMinorAbilities.Where(a => (a.AbilityTypesForAI & AbilityTypesForAI.熱血系) != AbilityTypesForAI.熱血系);
				}
				foreach (Scheme candidate in CollectAbility(allowedMinorAbilities, foePriorities)) {
					if (candidate.score > 0f) {
						var priority = new Priority(this.Unit, this.Unit.position.x, this.Unit.position.y, 0d, candidate.score, candidate.useAbility.MPCost);
						minorSchemeManager.TryAdd(priority, candidate);
					}
				}
				if (minorSchemeManager.Count > 0) {
					yield return CielaSpike.Ninja.JumpToUnity;
					scheme = minorSchemeManager.Choice();
				}
			}

			yield return CielaSpike.Ninja.JumpToUnity;

			if (chicken) {
				BattleResource.Instance.CreateAbilityCastWindow(Localization.Get(this.Unit.Ghost.Name) + "は恐怖している");
			}

			// Pads the pass to at least one second from the start. Example: a search of 0.4 s adds
			// a wait of 0.6 s.
			float waitDuration = 1f;
			float elapsedTime = UnityEngine.Time.realtimeSinceStartup - processStartedTime;
			if (elapsedTime < waitDuration) {
				yield return new UnityEngine.WaitForSeconds(waitDuration - elapsedTime);
			}

			this.Unit.Battle.CurrentUnitMarker.Hide();

			// Before moving, the ZOC and move cells are shown for 0.3 s. The distance map is then
			// recomputed for the chosen move ability so that MoveAction can path to moveCell.
			if (scheme.moveCell != this.Unit.position) {
				ActiveCells zoc = this.Unit.Battle.CreateZocCellObject();
				ActiveCells cells = BattleResource.Instance.CreateActiveCells();
				cells.SetColor(ColorTheme.MoveAbilityCell);
				cells.Set(reachableRange.Where(a => a.Value != null).Select(a => a.Key), ActiveCells.Layer.Move);
				yield return new UnityEngine.WaitForSeconds(0.3f);

				this.Unit.Battle.UnitSummaryWindow.SetSubject(null);
				UnityEngine.Object.Destroy(cells.gameObject);
				UnityEngine.Object.Destroy(zoc.gameObject);

				// moveCell differs from the current cell here, so this looks up the MoveAbility
				// stored by ComputeReachableRange, not the null entry for staying.
				MoveAbility moveAbility = reachableRange[scheme.moveCell];
				DistanceMap<Point2> distanceMap;
				this.Unit.Battle.ComputeMoveRange(out distanceMap, this.Unit, moveAbility);
				var moveAction = new MoveAction(this.Unit, moveAbility, distanceMap, scheme.moveCell);
				yield return MoveAnimation.ProcessCoroutine(null, moveAction);
				moveAction.Execute();
				// Ready and Process both read moved, so setting it stops a later pass from moving
				// again.
				moved = true;

				var nextEngageAbility = scheme.useAbility as ActiveEngageAbility;
				if (nextEngageAbility != null && nextEngageAbility.Type != EngageAbilityType.Wait) {
					this.Unit.Battle.EyeTarget.MoveTo(this.Unit.PivotPosition);
					yield return new UnityEngine.WaitForSeconds(0.3f);
				}
			}

			ActiveEngageAbility activeEngageAbility = scheme.useAbility as ActiveEngageAbility;
			if (activeEngageAbility != null) {
				var action = new EngageAction(this.Unit, activeEngageAbility, scheme.actionTargetCell, null);
				// Range and area are shown only for abilities that aren't Wait and aren't
				// Self-area. When the expectation has builders, the target with the highest
				// Accuracy is shown for an extra 0.5 s.
				if (activeEngageAbility.Type != EngageAbilityType.Wait && activeEngageAbility.area.Type != AreaType.Self) {
					HashSet<Point2> attackRange = this.Unit.Battle.BattleField.ComputeAbilityRange(this.Unit, scheme.useAbility);
					ActiveCells rangeCellObject = BattleResource.Instance.CreateActiveCells();
					rangeCellObject.SetColor(activeEngageAbility.CellColor);
					rangeCellObject.Set(attackRange, ActiveCells.Layer.Range);

					ActiveCells areaCellObject = BattleResource.Instance.CreateActiveCells();
					areaCellObject.SetColor(ColorTheme.FocusCell);
					areaCellObject.Set(scheme.actionTargetAreaCells, ActiveCells.Layer.Area);

					this.Unit.Battle.UnitSummaryWindow.SetSubject(this.Unit);
					if (action.engageExpectation.builders.Count > 0) {
						this.Unit.Battle.UnitSummaryWindow.EngageExpectation = action.engageExpectation;
						Unit mainTarget = ArrayUtil.MaxBy(action.engageExpectation.builders, a => a.Value.Accuracy).Key;
						this.Unit.Battle.UnitSummaryWindow.SetTarget(mainTarget);
						yield return new UnityEngine.WaitForSeconds(0.5f);
					}
					yield return new UnityEngine.WaitForSeconds(0.5f);

					this.Unit.Battle.UnitSummaryWindow.SetSubject(null);
					this.Unit.Battle.UnitSummaryWindow.SetTarget(null);
					UnityEngine.Object.Destroy(rangeCellObject.gameObject);
					UnityEngine.Object.Destroy(areaCellObject.gameObject);
				}

				var actionBatchProcessor = new ActionBatchProcessor(action);
				yield return actionBatchProcessor.Execute();
				// OnFinishedProcess runs only after the batch finishes, and it may start the next
				// pass.
				OnFinishedProcess(activeEngageAbility);
			}

			SummonAbility summonAbility = scheme.useAbility as SummonAbility;
			if (summonAbility != null) {
				// The summon executes inside the animation callback. OnFinishedProcess is chained
				// after OnFinishedActionCoroutine, so the next pass waits for the summon to
				// settle.
				SummonAnimation.Play(() => {
					var summonAction = new SummonAction(this.Unit, summonAbility, scheme.actionTargetCell, scheme.actionTargetAreaCells);
					summonAction.Execute();
					TaskManager.Instance.StartCoroutine(Battle.Instance.OnFinishedActionCoroutine(summonAction), () => OnFinishedProcess(summonAbility));
				}, this.Unit, summonAbility, scheme.actionTargetCell);
			}
		}
		/// <summary>
		/// Records whether this pass used a major ability or a wait ability. It then either calls
		/// OnFinishedCallback or restarts Process through Start for another action.
		/// </summary>
		private void OnFinishedProcess(ICommandAbility ability) {
			if (ability.IsMajorActionAbility) {
				usedMajorActionAbility = true;
			}
			if (ability.IsWaitAbility) {
				usedWaitAbility = true;
			}
			if (Finished) {
				OnFinishedCallback(this.Unit);
			} else {
				Start();
			}
		}
		/// <summary>
		/// Lazily chains the target-cell schemes of each ability in order. It is iterated inside
		/// the position loop, so each scheme reflects the position set at that moment.
		/// </summary>
		private System.Collections.Generic.IEnumerable<AITurn.Scheme> CollectAbility(System.Collections.Generic.IEnumerable<ActiveEngageAbility> abilities, System.Collections.Generic.Dictionary<Battles.Unit, int> foePriorities) {
			foreach (ActiveEngageAbility ability in abilities) {
				foreach (Scheme it in CollectTargetCell(ability, this.Unit, engageResultsCache, recoilScoreCache, foePriorities)) {
					yield return it;
				}
			}
		}
		/// <summary>
		/// Scores each cell in the ability's range from the subject's current position. The cached
		/// expectation of each target at its relative position is summed, and targets without an
		/// entry are skipped. Recoil is added once per cell. A Scheme is yielded only if something
		/// was scored and the total is positive or the ability waits. Example: targets at 30 and
		/// −10 with recoil −5 total 15, which is yielded.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<AITurn.Scheme> CollectTargetCell(ActiveEngageAbility ability, Unit subject, System.Collections.Generic.Dictionary<EngageAbility, System.Collections.Generic.Dictionary<Unit, System.Collections.Generic.Dictionary<Battles.RelativePosition, EngageExpectation>>> cache, System.Collections.Generic.Dictionary<EngageAbility, float> recoilScoreCache, System.Collections.Generic.Dictionary<Battles.Unit, int> foePriorities) {
			HashSet<Point2> range = subject.Battle.BattleField.ComputeAbilityRange(subject, ability);
			var attackStatus = new UnitAttackStatus(subject, ability);
			// An All-area ability is scored from a single cell, the first in range, rather than
			// once per cell. First needs the range to be non-empty.
			if (attackStatus.ability.area.Type == AreaType.All) {
				Point2 first = range.First();
				range.Clear();
				range.Add(first);
			}

			foreach (Point2 point in range) {
				HashSet<Point2> area;
				List<Unit> targets = subject.Battle.ComputeAbilityTargets(point.x, point.y, attackStatus, out area);
				float score = 0f;
				int? highestFoePriority = null;
				bool scored = false;
				foreach (Unit target in targets) {
					Dictionary<RelativePosition, EngageExpectation> expectations;
					if (!cache[ability].TryGetValue(target, out expectations)) {
						continue;
					}
					RelativePosition relativePosition = RelativePositionUtil.GetRelativePosition(subject.position, target);
					EngageExpectation expectation;
					if (!expectations.TryGetValue(relativePosition, out expectation)) {
						continue;
					}
					scored = true;
					score += expectation.ExpectScore.Value;
					int foePriority;
					// Holds the highest priority among foes this cell scores positively against.
					// It stays null when there are none, which sends the scheme to SchemeManager's
					// non-foe list.
					if (expectation.ExpectScore.Value > 0f && foePriorities.TryGetValue(target, out foePriority)) {
						highestFoePriority = highestFoePriority.HasValue
							? UnityEngine.Mathf.Max(highestFoePriority.Value, foePriority)
							: foePriority;
					}
				}

				float recoilScore;
				if (recoilScoreCache.TryGetValue(attackStatus.ability, out recoilScore) && recoilScore != 0f) {
					scored = true;
					score += recoilScore;
				}

				if (scored && (score > 0f || ability.IsWaitAbility)) {
					yield return new Scheme(score, subject.position, point, ability, area, highestFoePriority);
				}
			}
		}
		/// <summary>
		/// Places the unit on each reachable cell and builds an unlimited-range distance map,
		/// crossing enemies, for each move ability. The cell keeps the largest 1/distance to any
		/// living foe. Example: foes at 5 and 8 give 0.2. The array covers the whole field, so
		/// unreachable cells stay 0, and the position is restored at the end.
		/// </summary>
		private static double[,] ComputePositionPriority(System.Collections.Generic.Dictionary<Point2, MoveAbility> reachableCells, System.Collections.Generic.List<MoveAbility> moveAbilities, Unit unit) {
			var result = new double[unit.Battle.BattleField.Width, unit.Battle.BattleField.Height];
			Point2 originalPosition = unit.position;
			UnitStatus status = unit.ComputeStatus();
			foreach (Point2 cell in reachableCells.Keys) {
				unit.position = cell;
				foreach (MoveAbility moveAbility in moveAbilities) {
					DistanceMap<Point2> distanceMap = ComputeCellDistance(unit.Battle, unit.position, status, unit.Party, int.MaxValue, int.MaxValue, int.MaxValue, moveAbility, true);
					IEnumerable<Unit> foes = unit.Battle.AllUnits
						.Where(a => a.Party != unit.Party)
						.Where(a => !a.Dying);
					foreach (Unit foe in foes) {
						double distance;
						if (distanceMap.Distances.TryGetValue(foe.position, out distance)) {
							double priority = 1d / distance;
							if (result[cell.x, cell.y] < priority) {
								result[cell.x, cell.y] = priority;
							}
						}
					}
				}
			}
			unit.position = originalPosition;
			return result;
		}
		/// <summary>
		/// Passable cells are the union of the stoppable, traversable and proper types from the
		/// status and the move ability. Cell cost is ignored if either the status or the ability
		/// says so.
		/// </summary>
		private static DistanceMap<Point2> ComputeCellDistance(Battle battle, Point2 unitPosition, UnitStatus status, PartyType unitParty, int range, int upRange, int downRange, MoveAbility ability, bool acrossEnemy) {
			return battle.ComputeCellDistance(unitPosition.x, unitPosition.y, range, upRange, downRange,
				status.IgnoreCellCost || ability.IgnoreCellCost,
				acrossEnemy,
				unitParty,
				status.StoppableCellTypes | status.TraversableCellTypes | ability.TraversableCellTypes | status.ProperCellTypes | ability.ProperCellTypes,
				status.StoppableCellTypes,
				status.ProperCellTypes | ability.ProperCellTypes);
		}
		/// <summary>
		/// Ranks schemes by higher expected score first. Ties go to lower MP cost, then higher
		/// position priority, then heal or shrine cells, then greater height.
		/// </summary>
		private struct Priority {
			private readonly int height;
			private readonly bool highPriorityCell;
			private readonly double positionPriority;
			public readonly float actionExpectScore;
			private readonly int mpCost;
			public Priority(Unit unit, int x, int y, double positionPriority, float actionScore, int mpCost) {
				var cell = unit.Battle.BattleField.Cells[x, y];
				// Height counts half rows. Example: y 3 on a HalfUp cell gives 7.
				height = y * 2 + (cell.HalfUp ? 1 : 0);
				highPriorityCell = cell.IsHealArea || cell.IsShrineArea;
				this.positionPriority = positionPriority;
				actionExpectScore = actionScore;
				this.mpCost = mpCost;
			}
			/// <summary>
			/// Example: with equal scores of 20 and MP costs 0 and 5, the cost-5 side ranks lower.
			/// </summary>
			public static bool operator <(AITurn.Priority left, AITurn.Priority right) {
				if (left.actionExpectScore != right.actionExpectScore) {
					return left.actionExpectScore < right.actionExpectScore;
				}
				if (left.mpCost != right.mpCost) {
					return left.mpCost > right.mpCost;
				}
				if (left.positionPriority < right.positionPriority) {
					return true;
				}
				if (left.positionPriority > right.positionPriority) {
					return false;
				}
				if (left.highPriorityCell != right.highPriorityCell) {
					return right.highPriorityCell;
				}
				return left.height < right.height;
			}
			public static bool operator >(AITurn.Priority left, AITurn.Priority right) {
				return right < left;
			}
			/// <summary>
			/// Compares position priority, score, special cell and height; MP cost isn't part of
			/// it.
			/// </summary>
			public bool Equals(AITurn.Priority right) {
				return positionPriority == right.positionPriority
					&& actionExpectScore == right.actionExpectScore
					&& highPriorityCell == right.highPriorityCell
					&& height == right.height;
			}
		}
		/// <summary>
		/// A candidate action. moveCell is where the unit stands to act and actionTargetCell is the
		/// chosen range cell. highestFoePriority is null unless the scheme scores positively
		/// against a foe.
		/// </summary>
		private struct Scheme {
			public readonly float score;
			public readonly Point2 moveCell;
			public readonly Point2 actionTargetCell;
			public readonly IRangeAbility useAbility;
			public readonly System.Collections.Generic.HashSet<Point2> actionTargetAreaCells;
			public readonly System.Nullable<int> highestFoePriority;
			public Scheme(float score, Point2 moveCell, Point2 actionTargetCell, IRangeAbility ability, System.Collections.Generic.HashSet<Point2> actionTargetAreaCells, System.Nullable<int> highestFoePriority) {
				this.score = score;
				this.moveCell = moveCell;
				this.actionTargetCell = actionTargetCell;
				useAbility = ability;
				this.actionTargetAreaCells = actionTargetAreaCells;
				this.highestFoePriority = highestFoePriority;
			}
		}
		/// <summary>
		/// Keeps foe-targeting schemes and other schemes in separate SchemeLists, each holding only
		/// its best-ranked ties. BuildChoices returns the better list, or both when neither top
		/// priority outranks the other. Choice then draws one uniformly with UnityEngine.Random.
		/// </summary>
		private class SchemeManager {
			private SchemeList schemeList;
			private SchemeList foeTargetSchemeList;
			private Priority foeTargetPriority;
			/// <summary>
			/// SchemeList is a struct, so its list is assigned through the field. Calls made on the
			/// field, like TryAdd, also mutate it in place.
			/// </summary>
			public SchemeManager() {
				schemeList.schemes = new List<Scheme>();
				foeTargetSchemeList.schemes = new List<Scheme>();
			}
			public void TryAdd(Priority priority, Scheme scheme) {
				if (scheme.highestFoePriority.HasValue) {
					foeTargetSchemeList.TryAdd(priority, scheme);
				} else {
					schemeList.TryAdd(priority, scheme);
				}
			}
			public System.Collections.Generic.List<AITurn.Scheme> BuildChoices() {
				if (schemeList.Count == 0) {
					return foeTargetSchemeList.schemes;
				}
				if (foeTargetSchemeList.Count == 0) {
					return schemeList.schemes;
				}
				if (schemeList.priority > foeTargetSchemeList.priority) {
					return schemeList.schemes;
				}
				if (schemeList.priority < foeTargetSchemeList.priority) {
					return foeTargetSchemeList.schemes;
				}
				return schemeList.schemes.Concat(foeTargetSchemeList.schemes).ToList();
			}
			public AITurn.Scheme Choice() {
				List<Scheme> choices = BuildChoices();
				return choices[UnityEngine.Random.Range(0, choices.Count)];
			}
			public int Count {
				get {
					return schemeList.Count + foeTargetSchemeList.Count;
				}
			}
			private struct SchemeList {
				public System.Collections.Generic.List<AITurn.Scheme> schemes;
				public Priority priority;
				private System.Nullable<int> highestFoePriority;
				/// <summary>
				/// Keeps only the best group of ties, and foe-targeting schemes need a positive
				/// score. Between two foe-targeting schemes, a higher foe priority clears the list
				/// and a lower one is dropped before Priority is checked. Otherwise a better
				/// Priority clears the list, a worse one is dropped and an equal one is appended.
				/// Example: a new scheme with foe priority 2 and score 10 replaces one with
				/// priority 1 and score 50.
				/// </summary>
				public void TryAdd(Priority priority, Scheme scheme) {
					if (scheme.highestFoePriority.HasValue && priority.actionExpectScore <= 0f) {
						return;
					}
					if (schemes.Count == 0) {
						schemes.Add(scheme);
						this.priority = priority;
						highestFoePriority = scheme.highestFoePriority;
						return;
					}

					bool bothTargetFoes = highestFoePriority.HasValue && scheme.highestFoePriority.HasValue;
					if (bothTargetFoes && scheme.highestFoePriority.Value < highestFoePriority.Value) {
						return;
					}
					if (bothTargetFoes && highestFoePriority.Value < scheme.highestFoePriority.Value) {
						schemes.Clear();
					} else {
						if (this.priority > priority) {
							return;
						}
						if (this.priority < priority) {
							schemes.Clear();
						}
					}

					schemes.Add(scheme);
					this.priority = priority;
					highestFoePriority = scheme.highestFoePriority;
				}
				public int Count {
					get {
						return schemes.Count;
					}
				}
			}
		}
	}
}
