/*
 * Represents one combatant on the battle grid. It stores the battle, ghost and party that
 * Initialzie sets, and Initialzie must run before any member that calls ComputeStatus.
 * ComputeStatus rebuilds a fresh UnitStatus on every call from the ghost, the active states and
 * field effects. HP, pinch checks, MP regen and reachable range all read from that status. Damage,
 * MP and LP are kept as counters against it. StartTurn and FinishTurn move action points, states
 * and the dying counter forward once per turn. Concrete subclasses supply the sprite, pivot and
 * motions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public abstract class Unit : MonoBehaviour
    {
        /// <summary>
        /// RemainingTurnCountToRemove subtracts DyingTurnCount from this. For example, after two
        /// dying StartTurn calls, 1 turn remains.
        /// </summary>
        private const int TurnCountFromDieToRemove = 3;

        /// <summary>
        /// Holds the active states. ComputeStatus merges each StatusEffectState in it. A Chicken
        /// state here turns off player control and switches AIMode.
        /// </summary>
        public StateManager stateManager = new StateManager();

        public Battle Battle { get; private set; }
        public Ghost Ghost { get; private set; }
        public PartyType Party { get; private set; }
        public int Rank { get; set; }

        /// <summary>
        /// Grid cell of the unit. It indexes BattleField.Cells and gives the foot position that the
        /// jump, appear and normalize animations target.
        /// </summary>
        public Point2 position;

        /// <summary>
        /// Incremented by UnitManager.ChargeActionPoint by agility-scaled amounts. StartTurn adds
        /// one more for 二回行動, and FinishTurn subtracts one per turn taken.
        /// </summary>
        public float ActionPoint { get; set; }
        public bool Quick { get; set; }
        /// <summary>
        /// HP lost so far; HP is the final max HP minus this. ExecuteDamage clamps additions so it
        /// never passes max HP, and SetLPZero sets it to exactly max HP.
        /// </summary>
        public int DamageCount { get; private set; }
        /// <summary>
        /// MP currently held. TryExecuteMPHeal caps increases at the final MP stat, and SetLPZero
        /// resets it to 0.
        /// </summary>
        public int MPCount { get; set; }
        public int LPDamageCount { get; private set; }
        public bool ShouldDestroy { get; private set; }

        bool underControll;
        /// <summary>
        /// Reports the stored flag only when the battle is neither simulating nor in auto mode and
        /// the unit has no Chicken state. In any of those cases it reads false, even for a friendly
        /// unit created as controllable.
        /// </summary>
        public bool UnderControll
        {
            get
            {
                if (Battle.IsSimulate)
                {
                    return false;
                }
                if (Battle.AutoMode)
                {
                    return false;
                }
                if (stateManager.Contains(StateTypes.Chicken))
                {
                    return false;
                }
                return underControll;
            }
            set
            {
                underControll = value;
            }
        }

        public AIMode AIMode
        {
            get { return stateManager.Contains(StateTypes.Chicken) ? AIMode.Chicken : AIMode.Default; }
        }

        public RoleType Role { get; set; }
        /// <summary>
        /// Created lazily on first access, so callers never see null.
        /// </summary>
        public IntDictionary<IActionAbility> UsedCounts { get { return usedCounts = usedCounts ?? new IntDictionary<IActionAbility>(); } }
        IntDictionary<IActionAbility> usedCounts;

        public Unit Owner { get; set; }

        public int DyingTurnCount { get; set; }
        public int RemainingTurnCountToRemove { get { return TurnCountFromDieToRemove - DyingTurnCount; } }

        public int RemainingWaitTurnCount { get; set; }
        /// <summary>
        /// Active only while the unit has taken no HP or LP damage and wait turns remain. Any
        /// damage ends it, even if RemainingWaitTurnCount is still positive. FinishTurn can drive
        /// the count below zero, which also reads as off.
        /// </summary>
        public bool WaitMode
        {
            get
            {
                if (DamageCount > 0)
                {
                    return false;
                }
                if (LPDamageCount > 0)
                {
                    return false;
                }
                return RemainingWaitTurnCount > 0;
            }
        }

        /// <summary>
        /// Created lazily on first access, like UsedCounts.
        /// </summary>
        public IntDictionary<Article> ConsumedArticleCounts
        {
            get
            {
                if (consumedArticleCounts == null)
                {
                    consumedArticleCounts = new IntDictionary<Article>();
                }
                return consumedArticleCounts;
            }
        }
        IntDictionary<Article> consumedArticleCounts;

        /// <summary>
        /// With a single LP, the first time HP reaches 0 the unit is Dying, and only HealLP brings
        /// it back.
        /// </summary>
        public const int MaxLP = 1;
        /// <summary>
        /// The pinch threshold is 30% of max HP. The appear and disappear motions also use this
        /// constant as a 0.3-second move duration.
        /// </summary>
        public const float PinchNormalizedHP = 0.3f;

        void Awake()
        {
            ActionPoint = 0;
        }

        /// <summary>
        /// Sets the context that ComputeStatus depends on. Battle, Ghost and Party must be assigned
        /// before ApplyPermanentStates, because that call computes the status.
        /// </summary>
        public void Initialzie(Battle battle, Ghost ghost, PartyType party)
        {
            Battle = battle;
            Ghost = ghost;
            Party = party;

            ApplyPermanentStates();
        }

        /// <summary>
        /// Appends every permanent state from the current status. It runs at initialization and
        /// again when HealLP revives the unit, because SetLPZero clears all states.
        /// </summary>
        void ApplyPermanentStates()
        {
            var status = ComputeStatus();
            if (status.PermanentStatesCount > 0)
            {
                foreach (var state in status.PermanentStates)
                {
                    stateManager.Append(state, true);
                }
            }
        }

        /// <summary>
        /// Starts from the ghost's status for this party and rank, then merges every status-effect
        /// state. With a battle present it applies field effects, then runs the second pass using
        /// the current HP ratio and action points. Every call allocates a new status, so hot paths
        /// such as HP and NormalizedHP recompute it each time.
        /// </summary>
        public UnitStatus ComputeStatus()
        {
            var status = Ghost.ComputeUnitStatus(Party, Rank);

            // 自分の状態変化のステータスを加算
            foreach (var state in stateManager.states.Keys.OfType<StatusEffectState>())
            {
                status.Merge(state.Status);
            }

            // バトル有りなら適用
            var battle = Battle;
            // Field-dependent effects are applied only when a battle is attached; otherwise the
            // status reflects just the ghost and states.
            if (battle)
            {
                if ((status.SpecialPowerTypes & SpecialPowerTypes.お供ガード) != 0)
                {
                    // Counts the units this one owns. Each owned unit multiplies physical and
                    // magic defense by 0.9, so two owned units give 0.81.
                    var count = battle.AllUnits.Count(a => a.Owner == this);
                    var factor = Mathf.Pow(0.9f, count);
                    status.DefenseElements[ElementTypes.物理] *= factor;
                    status.DefenseElements[ElementTypes.魔法] *= factor;
                }

                // Standing on a water cell halves the fire defense element.
                if (battle.BattleField.Cells[position.x, position.y].IsWater)
                {
                    status.DefenseElements[ElementTypes.火] *= 0.5f;
                }
            }

            float normalizedHP = GetNormalizedHP(status);
            status.ExecuteSecondPass(normalizedHP, Party, ActionPoint);

            return status;
        }

        /// <summary>
        /// Compares the target level with this ghost's level. If the ghost is higher (negative
        /// delta), the factor is 1 - 0.25*(delta+1): delta -1 gives 1.0 and delta -3 gives 1.5.
        /// Otherwise the factor is 1/(2+delta): delta 0 gives 0.5 and delta 2 gives 0.25. The
        /// result scales ExperienceAtEnemy and is truncated to int.
        /// </summary>
        public int GetRewardExperience(int targetLevel)
        {
            float result = 1.0f;
            int levelDelta = targetLevel - Ghost.Level;
            if (levelDelta < 0)
            {
                result *= 1.0f - 0.25f * (levelDelta + 1);
            }
            else
            {
                result /= 2 + levelDelta;
            }

            return (int)(result * Ghost.Shell.ExperienceAtEnemy);
        }
        /// <summary>
        /// Scales the shell's base money by (level+9)/10 in integer math, then picks a value
        /// between half and the full amount. The int Random.Range excludes its maximum, so full+1
        /// keeps full reachable. With base 100 at level 11, full is 200 and the result is 100 to
        /// 200.
        /// </summary>
        public int GenerateRewardMoney()
        {
            var full = Ghost.Shell.MoneyAtEnemy * (Ghost.Level + 9) / 10;
            var minValue = full / 2;
            return Random.Range(minValue, full + 1);
        }

        public int HP { get { return ComputeStatus().FinalStatus[StatusType.HP] - DamageCount; } }
        /// <summary>
        /// Returns remaining HP as a fraction of the given status's max HP. For example, max 200
        /// with 50 damage gives 0.75.
        /// </summary>
        public float GetNormalizedHP(UnitStatus status)
        {
            var maxHP = status.FinalStatus[StatusType.HP];
            return (float)(maxHP - DamageCount) / maxHP;
        }
        public float NormalizedHP { get { return GetNormalizedHP(ComputeStatus()); } }

        /// <summary>
        /// Stored as LPDamageCount. The private setter converts back, so LP = 0 sets LPDamageCount
        /// to MaxLP.
        /// </summary>
        public int LP
        {
            get { return MaxLP - LPDamageCount; }
            private set { LPDamageCount = MaxLP - value; }
        }

        public bool ShouldPlayPinchMotion
        {
            get
            {
                // If stateManager reports the combined Poison, Chicken, Dumb and Paralyze flags,
                // the pinch motion is used regardless of HP. Otherwise HP at or below 30% triggers
                // it.
                if (stateManager.Contains(StateTypes.Poison | StateTypes.Chicken | StateTypes.Dumb | StateTypes.Paralyze))
                {
                    return true;
                }
                var hp = GetNormalizedHP(ComputeStatus());
                return hp <= PinchNormalizedHP;
            }
        }

        public abstract void PlayAttackMotion();
        public abstract void PlayShootMotion();
        public abstract void PlaySpellMotion();
        public abstract void PlayDamageMotion();
        public abstract void NormalizeSprite();
        public abstract void PlayStandMotion();
        public abstract void PlayPinchMotion();
        public abstract void PlayDeadMotion();
        public abstract void PlayMoveMotion();

        /// <summary>
        /// Falls back to the unit's own transform when the subclass provides no pivot object.
        /// </summary>
        public Vector3 PivotPosition
        {
            get
            {
                if (Pivot)
                {
                    return Pivot.transform.position;
                }
                return transform.position;
            }
        }
        protected abstract GameObject Pivot { get; }

        public Vector3 FootPosition
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public void SetAngle(float angle)
        {
            transform.rotation = Quaternion.Euler(0, angle, 0);
        }
        public float Angle { get { return transform.rotation.eulerAngles.y; } }

        /// <summary>
        /// Turns only around the vertical axis. Atan2(x, z) measures from +z, so a target at delta
        /// (1, 0, 0) gives 90 degrees. A target with no horizontal offset returns early and keeps
        /// the current facing.
        /// </summary>
        public void LookAt(Vector3 pos)
        {
            var delta = pos - transform.position;
            if (delta.x == 0 && delta.z == 0)
            {
                return;
            }
            var angle = Mathf.Atan2(delta.x, delta.z);
            SetAngle(Mathf.Rad2Deg * angle);
        }

        /// <summary>
        /// A dying unit absorbs nothing and returns 0. Otherwise damage is clamped to current HP:
        /// with 30 HP left, a 50 hit applies and returns 30. Reaching 0 HP calls SetLPZero.
        /// </summary>
        public int ExecuteDamage(int damage)
        {
            if (Dying)
            {
                return 0;
            }

            damage = Mathf.Min(damage, HP);
            DamageCount += damage;
            if (HP <= 0)
            {
                SetLPZero();
            }
            return damage;
        }

        /// <summary>
        /// Lowers DamageCount but not below 0. Dying units are ignored, so revival has to go
        /// through HealLP.
        /// </summary>
        public void ExecuteHeal(int value)
        {
            if (Dying)
            {
                return;
            }
            DamageCount = Mathf.Max(0, DamageCount - value);
        }
        /// <summary>
        /// Reuses the caller's status when one is passed, to avoid another ComputeStatus. The gain
        /// is capped by the room left under max MP: max 10, holding 8, value 5 adds 2. Only a
        /// positive gain is applied and shown as floating world text; anything else returns 0.
        /// </summary>
        public int TryExecuteMPHeal(int value, UnitStatus status)
        {
            status = status ?? ComputeStatus();
            value = Mathf.Min(status.FinalStatus[StatusType.MP] - MPCount, value);
            if (value > 0)
            {
                MPCount += value;
                Battle.CreateWorldText(FootPosition, value.ToString(), ColorTheme.MPGainNumber);
                return value;
            }
            else
            {
                return 0;
            }
        }

        public bool Dying { get { return LP <= 0; } }
        /// <summary>
        /// Computes the status before clearing states, so the HP written into DamageCount is the
        /// max including state bonuses. It then zeroes LP and MP and clears every state. The unit
        /// is flagged for destruction only if it is not of the アンデッド family and
        /// ShouldDestroyIfLPIsZero holds.
        /// </summary>
        public void SetLPZero()
        {
            var status = ComputeStatus();
            LP = 0;
            DamageCount = status.FinalStatus[StatusType.HP];
            MPCount = 0;
            stateManager.Clear();

            var destroyFlag = ShouldDestroyIfLPIsZero;
            if (!status.Families.HasFlag(FamilyTypes.アンデッド) && destroyFlag)
            {
                ShouldDestroy = true;
            }
        }

        /// <summary>
        /// Only friendly units with no owner survive at zero LP; owned units and every non-friend
        /// unit are removed.
        /// </summary>
        bool ShouldDestroyIfLPIsZero { get { return Owner != null || Party != PartyType.Friend; } }

        public void ForceShouldDestroy()
        {
            ShouldDestroy = true;
        }

        /// <summary>
        /// Reduces LP damage, clamped at 0. Leaving the dying state resets DyingTurnCount and
        /// reapplies the permanent states that SetLPZero cleared. DamageCount is left as it is.
        /// </summary>
        public void HealLP(int value)
        {
            var oldDying = Dying;
            LPDamageCount = Mathf.Max(0, LPDamageCount - value);
            if (!Dying)
            {
                DyingTurnCount = 0;
            }
            if (oldDying && !Dying)
            {
                ApplyPermanentStates();
            }
        }

        /// <summary>
        /// The order matters. Expired states are removed and announced first, so the later status
        /// reads no longer include them. Then a living unit regains MP by its MP回復 stat, the sprite
        /// is normalized, 二回行動 grants an extra action point, Quick resets, and the dying counter
        /// advances or resets.
        /// </summary>
        public void StartTurn()
        {
            List<DurableState> removedStates;
            stateManager.IncreaseTurn(out removedStates);
            if (removedStates != null && removedStates.Count > 0)
            {
                var sb = new System.Text.StringBuilder();
                foreach (var state in removedStates)
                {
                    // Each expired state is written to the battle log with the unit's localized
                    // name, and also collected for the total damage view.
                    this.Battle.Log.AppendLine(Localization.Get(this.Ghost.Name) + "の" + state.DisplayName + "が解けた");
                    sb.AppendLine(state.DisplayName + "が解けた");
                }
                this.Battle.TotalDamageView.Show(sb.ToString());
            }

            if (!Dying)
            {
                var status = ComputeStatus();
                TryExecuteMPHeal(status.FinalStatus[StatusType.MP回復], status);
            }

            NormalizeSprite();

            // The status is recomputed here so that a state that just expired no longer grants the
            // extra action.
            if ((ComputeStatus().SpecialPowerTypes & SpecialPowerTypes.二回行動) != 0)
            {
                ActionPoint++;
            }

            Quick = false;

            if (Dying)
            {
                DyingTurnCount++;
            }
            else
            {
                DyingTurnCount = 0;
            }
        }
        /// <summary>
        /// Spends the action point used this turn, ends the turn in the state manager and counts
        /// down one wait turn.
        /// </summary>
        public void FinishTurn()
        {
            ActionPoint--;
            stateManager.FinishTurn();
            RemainingWaitTurnCount--;
        }

        public void JumpToNormalPosition()
        {
            StartCoroutine(JumpToNormalPositionCoroutine());
        }

        /// <summary>
        /// Builds a curve through the current foot position, the straight-line midpoint at 0.125 s
        /// and the cell's foot position at 0.25 s. The loop yields before each sample and clamps
        /// elapsed time, so the last frame lands exactly on the cell.
        /// </summary>
        IEnumerator JumpToNormalPositionCoroutine()
        {
            var from = FootPosition;
            var to = StageUtil.GetUnitFootPosition(position.x, position.y);

            var duration = 0.25f;
            var pos = CubicFunction3.Process3Points(0, from, duration / 2, Vector3.Lerp(from, to, 0.5f), duration, to);
            var startedAt = Time.time;
            while (Time.time <= startedAt + duration)
            {
                yield return null;
                var elapsed = Mathf.Min(Time.time - startedAt, duration);
                FootPosition = pos.Evaluate(elapsed);
            }
        }

        public void PlayAppearMotion()
        {
            StartCoroutine(PlayAppearMotionCoroutine());
        }
        IEnumerator PlayAppearMotionCoroutine()
        {
            // Starts half a unit behind the facing direction on x, walks to the cell over 0.3 s,
            // then returns to the stand motion.
            var goal = StageUtil.GetUnitFootPosition(position.x, position.y);
            var start = goal;
            if (transform.forward.x > 0)
            {
                start.x -= 0.5f;
            }
            else
            {
                start.x += 0.5f;
            }

            PlayMoveMotion();
            Tween.Move(gameObject, PinchNormalizedHP).From(start).To(goal).OnFinished(PlayStandMotion);

            // Brightens the unit from black to full color over 0.8 s, then normalizes the sprite
            // once the fade completes.
            yield return Tween.Value(gameObject, 0.8f).From(0).To(1).Callback(a =>
                {
                    Color = new Color(a, a, a);
                });

            NormalizeSprite();
        }

        /// <summary>
        /// Returns the Coroutine so callers can yield on it until the unit has faded out.
        /// </summary>
        public Coroutine PlayDisappearMotion()
        {
            return StartCoroutine(PlayDisappearMotionCoroutine());
        }
        IEnumerator PlayDisappearMotionCoroutine()
        {
            // Walks half a unit forward along x while fading to black over 0.3 s, and sets the
            // color to fully clear at the end.
            var start = transform.position;
            var goal = start;
            if (transform.forward.x > 0)
            {
                goal.x += 0.5f;
            }
            else
            {
                goal.x -= 0.5f;
            }

            PlayMoveMotion();
            Tween.Move(gameObject, PinchNormalizedHP).From(start).To(goal);

            yield return Tween.Value(gameObject, PinchNormalizedHP).From(1).To(0).Callback(a =>
                {
                    Color = new Color(a, a, a);
                }).OnFinished(() => { Color = Color.clear; });
        }

        /// <summary>
        /// Collects each move ability that is enabled for this unit and maps every cell it can
        /// reach to that ability. When several abilities reach the same cell, the one later in the
        /// list wins. The distance map from ComputeMoveRange is discarded.
        /// </summary>
        public Dictionary<Point2, MoveAbility> ComputeReachableRange(out List<MoveAbility> moveAbilities)
        {
            moveAbilities = ComputeStatus().Abilities.OfType<MoveAbility>().Where(a => a.IsEnable(this)).ToList();

            var dict = new Dictionary<Point2, MoveAbility>();
            foreach (var ability in moveAbilities)
            {
                DistanceMap<Point2> d;
                var result = Battle.ComputeMoveRange(out d, this, ability);
                foreach (var p in result)
                {
                    dict[p] = ability;
                }
            }

            return dict;
        }

        public abstract void PlayMotion(string motionName);

        public abstract Sprite Icon { get; }
        public abstract bool Visible { set; }
        public abstract Color Color { get; set; }
        public abstract bool AnimateByScaledTime { set; }
    }
}
