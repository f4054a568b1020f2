/*
 * Drives a unit's command menu in battle and then the follow-up target choice. SelectAbility.Show
 * fills a scroll list with ability items, a move entry and a wait button. Choosing an entry hides
 * the menu and hands off to a cell picker: SelectMovePosition for movement, SelectSummonPosition
 * for summons, or a SelectCell for engage abilities. A confirmed choice reaches the caller as
 * callback(true, action). Cancelling a picker calls Show again with the stored Moved and
 * UsedMainAbility flags, so the menu comes back in the same state. Context is a separate set of
 * string keys that records which events and abilities have occurred.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace TORVAVIA.Battles
{
    public class SelectAbility : MonoBehaviour
    {
        /// <summary>
        /// Receives the final result: true with an action when a command is confirmed, false with
        /// null when the player backs out of the menu.
        /// </summary>
        private Unit unit;
        private SelectAbilityEvent callback;
        private SelectCell selectTargetCell;

        [SerializeField]
        private AbilityWindow abilityWindow;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private GameObject itemPrefab;
        [SerializeField]
        private GameObject separatorPrefab;
        [SerializeField]
        private GameObject window;
        [SerializeField]
        private GameObject systemMenuPrefab;
        [SerializeField]
        private Button waitAbilityButton;
        [SerializeField]
        private Text waitAbilityButtonLabel;
        [SerializeField]
        private Button surveyButton;
        [SerializeField]
        private Button moveBackButton;

        /// <summary>
        /// Both flags are stored so that every cancel path can rebuild the menu through Show with
        /// the same enable rules.
        /// </summary>
        private bool Moved { get; set; }
        private bool UsedMainAbility { get; set; }
        /// <summary>
        /// Resting position of the window, captured on the first Show. Later calls reset the window
        /// to it before the slide-in so that repeated animations start from the same place.
        /// </summary>
        private Vector3? initialPosition;

        public void Show(Unit unit, SelectAbilityEvent callback, bool moved, bool usedMainAbility)
        {
            this.unit = unit;
            this.callback = callback;

            this.Moved = moved;
            this.UsedMainAbility = usedMainAbility;

            gameObject.SetActive(true);

            if (initialPosition.HasValue) window.transform.position = initialPosition.Value;
            else initialPosition = window.transform.position;

            // Animates the window in from a point 512 units to the right of its resting position
            // over 0.5 seconds of scaled time.
            Tween.Move(window, 0.5f, scaledTime: true).From(initialPosition.Value + new Vector3(512f, 0f, 0f));

            UnitStatus status = unit.ComputeStatus();
            // The query is deferred and sorted by SortingOrder, so every group below lists its
            // abilities in that order.
            var abilities = status.Abilities.OfType<ICommandAbility>().OrderBy(a => a.SortingOrder);

            // Only move abilities that are currently enabled are kept. They all sit behind the
            // single move entry, which is enabled when at least one remains.
            List<MoveAbility> moveAbilities
                = abilities.OfType<MoveAbility>()
                .Where(a => a.IsEnable(unit, moved, usedMainAbility))
                .ToList();

            List<ICommandAbility> waitAbilities =
                abilities.Where(a => a.IsWaitAbility)
                .Where(a => a.IsEnable(unit, moved, usedMainAbility))
                .ToList();

            // Every ability that is neither a move nor a wait ability goes into one of two groups:
            // minor if it uses no action point, major if it does. Disabled abilities are still
            // listed, with enable set to false.
            var otherAbilities = abilities.Where(a => !(a is MoveAbility)).Where(a => !a.IsWaitAbility);

            List<ICommandAbility> minorAbilities = otherAbilities.Where(a => !a.UseActionPoint).ToList();
            List<ICommandAbility> majorAbilities = otherAbilities.Where(a => a.UseActionPoint).ToList();

            foreach (var ability in minorAbilities)
            {
                bool enable = ability.IsEnable(unit, moved, usedMainAbility);

                var obj = GameObject.Instantiate(itemPrefab, scrollRect.content, false);
                var item = obj.GetComponent<SelectAbilityWindowItem>();

                // A cost of zero or less is passed as null, so the item is given no MP cost.
                int? cost = null;

                if (ability.MPCost > 0)
                {
                    cost = ability.MPCost;
                }

                item.Set(ability, cost, enable, OnSelectCommand);
            }

            // The separator after the minor group is added only when that group has items. The
            // separator after the move entry below is always added.
            if (minorAbilities.Count > 0)
            {
                GameObject.Instantiate(separatorPrefab, scrollRect.content, false);
            }

            // A normalized position of 1 scrolls the list to the top.
            scrollRect.verticalNormalizedPosition = 1f;

            bool moveEnable = moveAbilities.Count > 0;

            {
                // The move entry is always created, even when no move ability is enabled, in which
                // case it is shown disabled.
                var moveItemObj = GameObject.Instantiate(itemPrefab, scrollRect.content, false);
                var moveItem = moveItemObj.GetComponent<SelectAbilityWindowItem>();
                moveItem.SetMoveCommand(moveAbilities, Localization.Get("Ability.移動"), moveEnable, OnSelectMoveCommand);
            }

            GameObject.Instantiate(separatorPrefab, scrollRect.content, false);

            foreach (var ability in majorAbilities)
            {
                bool enable = ability.IsEnable(unit, moved, usedMainAbility);

                var obj = GameObject.Instantiate(itemPrefab, scrollRect.content, false);
                var item = obj.GetComponent<SelectAbilityWindowItem>();

                int? cost = null;

                if (ability.MPCost > 0)
                {
                    cost = ability.MPCost;
                }

                item.Set(ability, cost, enable, OnSelectCommand);
            }

            // Force-enabled wait abilities are kept only when they are the only ones. For example,
            // [normal A, forced B] becomes [A], while [forced B] stays [B].
            if (!waitAbilities.All(a => a.ForceEnable))
            {
                waitAbilities.RemoveAll(a => a.ForceEnable);
            }

            // At least one enabled wait ability must exist, because First throws on an empty list.
            ICommandAbility waitAbility = waitAbilities.First();

            // Show runs again after every cancel on the same button, so old listeners are cleared
            // first. Otherwise one click would fire once for each earlier Show.
            waitAbilityButton.onClick.RemoveAllListeners();
            waitAbilityButton.onClick.AddListener(() => OnSelectCommand(waitAbility as Ability));
            waitAbilityButtonLabel.text = Localization.Get((waitAbility as Ability).DisplayName);

            unit.Battle.EyeTarget.MoveTo(unit.PivotPosition);
            unit.Battle.GuideWindow.Show("コマンド", null);

            abilityWindow.gameObject.SetActive(false);

            unit.Battle.CurrentUnitMarker.Show(unit);

            // After moving, surveying is off and moving back is on. Before moving, it is the other
            // way round.
            if (moved)
            {
                surveyButton.interactable = false;
                moveBackButton.interactable = true;
            }
            else
            {
                surveyButton.interactable = true;
                moveBackButton.interactable = false;
            }
        }

        public void ShowAbilityWindow(Ability ability)
        {
            abilityWindow.Set(ability, unit, null);
        }

        /// <summary>
        /// Clears every list item, so each Show rebuilds the list from scratch. Each selection
        /// handler deactivates this object first, which triggers this cleanup.
        /// </summary>
        private void OnDisable()
        {
            unit.Battle.CurrentUnitMarker.Hide();
            unit.Battle.GuideWindow.Hide();

            foreach (Transform t in scrollRect.content)
            {
                Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// The menu hides itself, and the move picker reports back through OnSelectMoveTargetCell.
        /// </summary>
        private void OnSelectMoveCommand(List<MoveAbility> moveAbilities)
        {
            this.gameObject.SetActive(false);

            new SelectMovePosition(unit, moveAbilities, OnSelectMoveTargetCell);
        }

        /// <summary>
        /// Summons get their own picker. Any other ability reaching this point must be an
        /// ActiveEngageAbility, since the cast throws otherwise. Wait abilities submit at once,
        /// self-area abilities may ask for confirmation, and all others open a target picker.
        /// </summary>
        private void OnSelectCommand(Ability ability)
        {
            this.gameObject.SetActive(false);

            if (ability is SummonAbility)
            {
                new SelectSummonPosition(unit, ((SummonAbility)ability), (submitted, cell, cells) =>
                {
                    if (submitted)
                    {
                        SummonAction action = new SummonAction(unit, ((SummonAbility)ability), cell, cells);

                        callback(true, action);
                    }
                    else
                    {
                        // On cancel, the camera returns to the unit, the menu comes back and the
                        // summary window shows the unit again.
                        unit.Battle.EyeTarget.MoveTo(unit.PivotPosition);
                        Show(unit, callback, Moved, UsedMainAbility);
                        unit.Battle.UnitSummaryWindow.SetSubject(unit);
                    }
                });
                return;
            }

            ActiveEngageAbility engageAbility = (ActiveEngageAbility)ability;

            if (engageAbility.IsWaitAbility)
            {
                // A wait action targets the unit's own cell, with the unit itself as the only
                // target.
                EngageAction engageAction = new EngageAction(unit, engageAbility, unit.position, new List<Unit>() { unit });

                callback(true, engageAction);
                return;
            }

            var selectableCells = unit.Battle.BattleField.ComputeAbilityRange(unit, engageAbility);

            UnitAttackStatus attackStatus = new UnitAttackStatus(unit, engageAbility);
            if (engageAbility.area.Type == AreaType.Self)
            {
                EngageExpectation engageExpectation = EngageExpectation.Create(attackStatus, new List<Unit>() { unit });

                // A missing or non-positive expected score counts as no effect. The player must
                // then confirm, and "No" reopens the menu.
                if (engageExpectation.ExpectScore.HasValue && engageExpectation.ExpectScore > 0)
                {
                    EngageAction engageAction = new EngageAction(unit, engageAbility, unit.position, null);

                    callback(true, engageAction);
                }
                else
                {
                    UIResource.Instance.CreateConfirmDialog(
                        Localization.Get("Battle.SelectAbility.SelectTarget.NoEffectWarning"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.NoEffectWarningYes"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.NoEffectWarningNo"),
                        () =>
                        {
                            EngageAction engageAction = new EngageAction(unit, engageAbility, unit.position, null);

                            callback(true, engageAction);
                        },
                        () =>
                        {
                            Show(unit, callback, Moved, UsedMainAbility);
                        },
                        true);
                }
            }
            else
            {
                // The expectation covers every unit in the battle, so the picker can preview the
                // effect on any cell.
                var engageExpectation = EngageExpectation.Create(attackStatus, unit.Battle.AllUnits);

                var selectCell = new SelectCell(
                (a, submitted) =>
                {
                    OnSelectTargetCell(engageAbility, a, submitted);
                },
                unit, true, selectableCells, true, false, false, true);

                // The area's maximum is derived from the unit's final range stat.
                selectCell.SetArea(engageAbility.area.Type, engageAbility.area.Min, engageAbility.area.GetMax(attackStatus.status.FinalStatus[StatusType.射程]));

                selectCell.SetSubjectUnit(unit);
                selectCell.SetRangeColor(engageAbility.CellColor);
                selectCell.SetAreaColor(ColorTheme.FocusCell);
                selectCell.SetExpectation(engageExpectation);
                selectCell.SetGuideMessage(Localization.Get("Battle.SelectAbility.SelectTarget.GuideMessage"));
            }
        }

        /// <summary>
        /// The survey, move-back and back-key handlers all report the same cancellation, (false,
        /// null), to the caller.
        /// </summary>
        public void OnClickedSurveyButton()
        {
            callback(false, null);
        }

        public void OnClickedMoveBackButton()
        {
            callback(false, null);
        }

        public void OnPressedBackKey()
        {
            callback(false, null);
        }

        /// <summary>
        /// Checks run in order and only the first match applies. For each warning, the picker is
        /// paused while the dialog is open, released and submitted on "Yes", and unpaused on "No"
        /// so the player can pick again.
        /// </summary>
        private void OnSelectTargetCell(EngageAbility ability, SelectCell selectCell, bool submitted)
        {
            if (submitted)
            {
                EngageAction act = new EngageAction(unit, ability, selectCell.CurrentPosition, null);

                // With no affected units, the action is submitted only if the ability sets a
                // non-default cell state. Otherwise nothing happens and the picker stays active.
                if (act.engageExpectation.builders.Count == 0)
                {
                    if (ability.cellState != CellState.Default)
                    {
                        selectCell.Release();
                        callback(true, act);
                    }
                }
                else if (act.engageExpectation.builders.Values.All(a => a.Accuracy == 0))
                {
                    selectCell.Pause();
                    UIResource.Instance.CreateConfirmDialog(
                        Localization.Get("Battle.SelectAbility.SelectTarget.0PercentWarning"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.0PercentWarningYes"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.0PercentWarningNo"),
                        () =>
                        {
                            selectCell.Release();
                            callback(true, act);
                        },
                        selectCell.Unpause,
                        true);
                }
                else if (ability.Type == EngageAbilityType.Attack && act.engageExpectation.builders.Any(a => a.Key.Party == unit.Party && a.Value.Accuracy != 0))
                {
                    selectCell.Pause();
                    UIResource.Instance.CreateConfirmDialog(
                        Localization.Get("Battle.SelectAbility.SelectTarget.AttackFriendWarning"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.AttackFriendWarningYes"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.AttackFriendWarningNo"),
                        () =>
                        {
                            selectCell.Release();
                            callback(true, act);
                        },
                        selectCell.Unpause,
                        true);
                }
                else if (ability.Type == EngageAbilityType.Support && act.engageExpectation.builders.Any(a => a.Key.Party != unit.Party && a.Value.Accuracy != 0))
                {
                    selectCell.Pause();
                    UIResource.Instance.CreateConfirmDialog(
                        Localization.Get("Battle.SelectAbility.SelectTarget.SupprtEnemyWarning"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.SupprtEnemyWarningYes"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.SupprtEnemyWarningNo"),
                        () =>
                        {
                            selectCell.Release();
                            callback(true, act);
                        },
                        selectCell.Unpause,
                        true);
                }
                else if (act.engageExpectation.builders.Any(a => a.Value.lowAttackPenalty) && !SystemData.ExplainedLowAttackPenalty)
                {
                    SystemData.ExplainedLowAttackPenalty = true;
                    selectCell.Pause();
                    UIResource.Instance.CreateConfirmDialog(
                        Localization.Get("Battle.SelectAbility.SelectTarget.LowAttackPenaltyWarning"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.LowAttackPenaltyWarningYes"),
                        Localization.Get("Battle.SelectAbility.SelectTarget.LowAttackPenaltyWarningNo"),
                        () =>
                        {
                            selectCell.Release();
                            callback(true, act);
                        },
                        selectCell.Unpause,
                        true);
                }
                else
                {
                    selectCell.Release();
                    callback(true, act);
                }
            }
            else
            {
                // Cancelling releases the picker and then restores the camera, menu and summary
                // window, as the other cancel paths do.
                selectCell.Release();

                unit.Battle.EyeTarget.MoveTo(unit.PivotPosition);
                Show(unit, callback, Moved, UsedMainAbility);
                unit.Battle.UnitSummaryWindow.SetSubject(unit);
            }
        }

        /// <summary>
        /// A null action from the move picker means cancel.
        /// </summary>
        private void OnSelectMoveTargetCell(MoveAction action)
        {
            if (action != null)
            {
                callback(true, action);
            }
            else
            {
                unit.Battle.EyeTarget.MoveTo(unit.PivotPosition);
                Show(unit, callback, Moved, UsedMainAbility);
                unit.Battle.UnitSummaryWindow.SetSubject(unit);
            }
        }

        public void OnClickedSystemMenuButton()
        {
            var go = Instantiate(systemMenuPrefab);
            SystemMenu sm = go.GetComponent<SystemMenu>();
            // Whether the opened system menu offers escape follows the current stage.
            sm.SetEscapable(unit.Battle.Stage.Escapable);
        }

        /// <summary>
        /// The action is null whenever submitted is false.
        /// </summary>
        public delegate void SelectAbilityEvent(bool submitted, Action action);
    }

    /// <summary>
    /// Combines the ranges of several move abilities into one picker and works out which ability
    /// and distance map to use for the chosen cell.
    /// </summary>
    public class SelectMovePosition
    {
        Unit unit;
        /// <summary>
        /// Indexed [x, y] over the battlefield, it records which ability reaches each cell. If two
        /// abilities reach the same cell, the one later in the list overwrites the earlier one, so
        /// with [walk, fly] a shared cell maps to fly.
        /// </summary>
        MoveAbility[,] cellAbilities;
        Action<MoveAction> callback;
        Dictionary<MoveAbility, DistanceMap<Point2>> distanceMaps;

        public SelectMovePosition(Unit unit, List<MoveAbility> abilities, Action<MoveAction> callback)
        {
            this.unit = unit;
            this.callback = callback;

            HashSet<Point2> cells = new HashSet<Point2>();

            cellAbilities = new MoveAbility[unit.Battle.BattleField.Width, unit.Battle.BattleField.Height];
            distanceMaps = new Dictionary<MoveAbility, DistanceMap<Point2>>();

            foreach (var ability in abilities)
            {
                DistanceMap<Point2> dm;
                var range = unit.Battle.ComputeMoveRange(out dm, unit, ability);

                distanceMaps[ability] = dm;

                foreach (var c in range)
                {
                    cells.Add(c);
                    cellAbilities[c.x, c.y] = ability;
                }
            }

            var selectCell = new SelectCell(OnSelectCell, unit, true, cells, true, true, false, false);

            selectCell.SetRangeColor(ColorTheme.MoveAbilityCell);
            selectCell.SetSubjectUnit(unit);
            selectCell.SetRangeColor(ColorTheme.MoveAbilityCell);
            selectCell.SetAreaColor(ColorTheme.FocusCell);
            selectCell.SetGuideMessage(Localization.Get("Battle.SelectMovePosition.GuideMessage"));
        }

        /// <summary>
        /// The picker is released before the callback in both paths, so the callback may open a new
        /// picker or menu.
        /// </summary>
        private void OnSelectCell(SelectCell selectCell, bool submitted)
        {
            selectCell.Release();

            if (submitted)
            {
                // The move uses the ability recorded for the chosen cell and that ability's own
                // distance map.
                var ability = cellAbilities[selectCell.CurrentPosition.x, selectCell.CurrentPosition.y];
                var dm = distanceMaps[ability];

                var ma = new MoveAction(unit, ability, dm, selectCell.CurrentPosition);

                callback(ma);
            }
            else
            {
                callback(null);
            }
        }

    }

    /// <summary>
    /// Lets the player pick a summon target and returns the chosen cell together with the area
    /// around it.
    /// </summary>
    public sealed class SelectSummonPosition
    {
        private readonly Action<bool, Point2, HashSet<Point2>> callback;
        private readonly Battle battle;

        public SelectSummonPosition(Unit unit, SummonAbility ability, Action<bool, Point2, HashSet<Point2>> callback)
        {
            this.battle = unit.Battle;
            this.callback = callback;
            var cells = unit.Battle.BattleField.ComputeAbilityRange(unit, ability);

            var selectCell = new SelectCell(OnSelectCell, unit, true, cells, true, true, false, true);

            selectCell.SetRangeColor(ColorTheme.MoveAbilityCell);
            selectCell.SetSubjectUnit(unit);
            selectCell.SetAreaColor(ColorTheme.FocusCell);
            // The summon area's maximum is derived from the unit's final range stat, as for engage
            // abilities.
            selectCell.SetArea(ability.area.Type, ability.area.Min, ability.area.GetMax(unit.ComputeStatus().FinalStatus[StatusType.射程]));
            selectCell.SetGuideMessage("召喚先選択");
        }

        private void OnSelectCell(SelectCell selectCell, bool submitted)
        {
            if (submitted)
            {
                var area = selectCell.ComputeTargetArea();

                // A submit counts only if the target area contains at least one cell where a unit
                // can be launched. Otherwise it is ignored and the picker stays open.
                if (area.Any(a => this.battle.IsUnitLaunchableCell(a.x, a.y)))
                {
                    selectCell.Release();
                    this.callback(true, selectCell.CurrentPosition, area);
                }
            }
            else
            {
                selectCell.Release();
                // On cancel, the position is Point2.zero and the area is null.
                this.callback(false, Point2.zero, null);
            }
        }
    }


    /// <summary>
    /// Records events as string keys in a set. Adding the same key twice has no effect.
    /// </summary>
    public class Context
    {
        HashSet<string> events = new HashSet<string>();

        public void Add(params object[] objects)
        {
            events.Add(GetKey(objects));
        }

        public void AddUsedAbility(ShellType shell, string abilityName)
        {
            Add("usedAbility", shell, abilityName);
        }

        public bool UsedAbility(ShellType shell, string abilityName)
        {
            return Contains("usedAbility", shell, abilityName);
        }

        public bool Contains(params object[] objects)
        {
            return events.Contains(GetKey(objects));
        }

        private string GetKey(params object[] objects)
        {
            // Each key is the ToString of every argument joined with "_". For example,
            // Add("usedAbility", shell, "Fire") stores "usedAbility_" + shell + "_Fire".
            return string.Join("_", objects.Select(a => a.ToString()).ToArray());
        }

    }
}
