/*
 * Drives a player-controlled turn for one unit through the ability selection window. A chosen move
 * or summon plays its animation and then executes; other actions run as an engage batch coroutine.
 * After a move the window reopens. After other abilities the turn records the wait and
 * major-action flags, then either hands control back through the finish callback or reopens the
 * window. Cancelling undoes a pending move or enters a survey mode for inspecting units.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace TORVAVIA.Battles
{
    public class CommandTurn : ActionTurn {
        /// <summary>
        /// Position at the start of the turn, restored when a move is cancelled.
        /// </summary>
        readonly Point2 initialPosition;

        public CommandTurn(System.Action<Unit> onFinishedCallback, Unit unit)
            : base() {
            this.initialPosition = unit.position;
            this.Unit = unit;
            this.OnFinishedCallback = onFinishedCallback;
            // The constructor opens the selection window immediately, so creating a CommandTurn
            // starts interaction.
            this.Start();
        }

        /// <summary>
        /// Hides the base Start with new. The moved and major-action flags let the window reflect
        /// what the unit has already done this turn.
        /// </summary>
        new void Start() {
            this.Unit.Battle.SelectAbilityWindow.Show(
                this.Unit,
                OnSelectAbility,
                moved,
                usedMajorActionAbility
            );
            this.Unit.Battle.UnitSummaryWindow.SetSubject(this.Unit);
        }

        void OnSelectAbility(bool submitted, Action action) {
            if (submitted) {
                this.Unit.Battle.SelectAbilityWindow.gameObject.SetActive(false);
                if (action is MoveAction) {
                    MoveAnimation.Play(delegate {
                        ((MoveAction)action).Execute();
                        this.OnFinishedAction(action);
                    }, (MoveAction)action);
                    return;
                }
                if (action is SummonAction) {
                    SummonAnimation.Play(delegate {
                        ((SummonAction)action).Execute();
                        this.OnFinishedAction(action);
                    }, action.Unit, (SummonAbility)action.Ability, ((SummonAction)action).position);
                    return;
                }
                TaskManager.Instance.StartCoroutine(new ActionBatchProcessor((EngageAction)action).Execute(), () => {
                    this.OnFinishedAction(action);
                });
            }
            else {
                this.Unit.Battle.SelectAbilityWindow.gameObject.SetActive(false);
                // Cancel.
                if (moved) {
                    moved = false;
                    // Undoing a move resets the logical position, recomputes zones of control,
                    // snaps the transform back, and then reopens selection.
                    this.Unit.position = this.initialPosition;
                    this.Unit.Battle.RefreshZoc();
                    this.Unit.transform.position = StageUtil.GetUnitFootPosition(this.Unit.position.x, this.Unit.position.y);
                    Start();
                }
                else {
                    // Cancelling with no move to undo enters survey mode.
                    StartSurvey();
                }
            }
        }

        void OnFinishedAction(Action action) {
            if (action is MoveAction) {
                moved = true;
                Start();
            }
            else {
                var ability = (ICommandAbility)action.Ability;
                if (ability.IsWaitAbility) {
                    usedWaitAbility = true;
                }
                if (ability.IsMajorActionAbility)
                {
                    usedMajorActionAbility = true;
                }
                // When the turn is finished the callback receives this unit; otherwise the player
                // picks again.
                if (Finished) {
                    OnFinishedCallback(this.Unit);
                }
                else {
                    Start();
                }
            }
        }

        void StartSurvey() {
            this.Unit.Battle.UnitSummaryWindow.SetSubject(this.Unit);
            var fieldUnits = new HashSet<Point2>(this.Unit.Battle.AllUnits.Select(a => a.position));
            var selectCell = new SelectCell(
                OnFinishSurveyStage,
                Unit,
                true,
                fieldUnits
            );
            selectCell.SetArea(AreaType.Distance, 0, 0);
            selectCell.SetAreaColor(ColorTheme.FocusCell);
            selectCell.SetGuideMessage(Localization.Get("Battle.Survey.GuideMessage"));
        }

        void OnFinishSurveyStage(SelectCell selectCell, bool submitted) {
            selectCell.Release();
            if (submitted) {
                var unit = Unit.Battle.FindUnit(selectCell.CurrentPosition.x, selectCell.CurrentPosition.y);
                if (unit != null) {
                    // Inspecting a unit reopens survey mode afterwards through the StartSurvey
                    // callback.
                    GhostStatusWindow.Create().Set(unit.Ghost, unit, StartSurvey);
                }
            }
            else {
                // Backing out of survey returns to ability selection.
                Start();
            }
        }

        public AITurn GenerateAITurn() {
            // Passes the moved and major-action state so the AI continues this turn rather than
            // restarting it.
            return new AITurn(OnFinishedCallback, Unit, moved, usedMajorActionAbility);
        }
    }
}
