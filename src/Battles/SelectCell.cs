/*
 * Runs one cell-picking interaction for a unit. The constructor draws optional range,
 * zone-of-control and move-range overlays, then hooks FieldClickEvent to its submit, cancel and
 * move handlers. Hovering a cell updates CurrentPosition, the area preview shaped by SetArea, and
 * the summary window's target. Submitting a selectable cell invokes the callback with true, and
 * cancelling invokes it with false. Release destroys the overlays, hides the guide window, unhooks
 * the click event and clears the summary window.
 */
namespace TORVAVIA.Battles {
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using TORVAVIA;

	public class SelectCell {
		private ActiveCells areaCellObject;
		private ActiveCells rangeCellObject;
		private ActiveCells zocCellObject;
		private ActiveCells unitMoveRangeCellObject;
		/// <summary>
		/// Receives this instance plus true for a submit or false for a cancel.
		/// </summary>
		private readonly System.Action<SelectCell, bool> callback;
		private readonly Unit unit;
		/// <summary>
		/// Only these cells can be submitted; the same set is also handed to the click event.
		/// </summary>
		private readonly HashSet<Point2> selectableCells;
		/// <summary>
		/// Pausing suppresses hover updates only; submit and cancel still fire.
		/// </summary>
		private bool pausing;
		private AreaType areaType;
		private float areaMin;
		private int areaMax;
		private GuideWindow guideWindow;

		public SelectCell(System.Action<SelectCell, bool> callback, Unit unit, bool acceptCancel, HashSet<Point2> selectableCells, bool drawRange = false, bool drawZoc = false, bool drawMoveRangeCell = false, bool enableLongTap = false) {
			if (drawZoc) {
				this.zocCellObject = unit.Battle.CreateZocCellObject();
			}
			// The area overlay is always created; the other overlays only when their flag is set.
			this.areaCellObject = BattleResource.Instance.CreateActiveCells();
			if (drawRange) {
				this.rangeCellObject = BattleResource.Instance.CreateActiveCells();
				this.rangeCellObject.Set(selectableCells, ActiveCells.Layer.Range);
			}
			if (drawMoveRangeCell) {
				this.unitMoveRangeCellObject = BattleResource.Instance.CreateActiveCells();
				this.unitMoveRangeCellObject.SetColor(ColorTheme.MoveAbilityCell);
			}
			// Starts at the unit's own cell until the pointer moves.
			this.CurrentPosition = unit.position;
			this.unit = unit;
			this.callback = callback;
			this.selectableCells = selectableCells;
			unit.Battle.UnitSummaryWindow.EngageExpectation = null;
			// The cancel handler is passed only when acceptCancel is set. The cast to Action gives
			// the null branch a type the conditional can use.
			unit.Battle.FieldClickEvent.Enable(unit.Battle, this.OnSubmitted, acceptCancel ? this.OnCanceled : (System.Action)null, this.OnMoved, selectableCells, enableLongTap);
		}

		public Point2 CurrentPosition { get; private set; }

		System.Action<SelectCell, bool> Callback { get { return this.callback; } }

		public void SetSubjectUnit(Unit unit) {
			this.unit.Battle.UnitSummaryWindow.SetSubject(unit);
		}

		public void SetExpectation(EngageExpectation expectation) {
			this.unit.Battle.UnitSummaryWindow.EngageExpectation = expectation;
		}

		public void SetGuideMessage(string message) {
			this.guideWindow = this.unit.Battle.GuideWindow;
			// The guide window's callback goes to OnCanceled, which reports false even when
			// acceptCancel is off.
			this.guideWindow.Show(message, OnCanceled);
		}

		private void OnSubmitted() {
			var p = this.unit.Battle.FieldClickEvent.CurrentCell;
			// Clicks that resolve to no cell are ignored.
			if (!p.HasValue) {
				return;
			}
			this.CurrentPosition = p.Value;
			// CurrentPosition changes even for a cell that cannot be selected, but the callback
			// fires only for selectable cells.
			if (this.selectableCells.Contains(this.CurrentPosition)) {
				this.Callback.Invoke(this, true);
			}
		}

		private void OnCanceled() {
			this.Callback.Invoke(this, false);
		}

		private void OnMoved() {
			if (this.pausing) {
				return;
			}
			var p = this.unit.Battle.FieldClickEvent.CurrentCell;
			if (!p.HasValue) {
				return;
			}
			this.CurrentPosition = p.Value;
			this.areaCellObject.Set(this.ComputeTargetArea(), ActiveCells.Layer.Area);
			var target = this.unit.Battle.FindUnit(this.CurrentPosition.x, this.CurrentPosition.y);
			this.unit.Battle.UnitSummaryWindow.SetTarget(target);
			this.unit.Battle.SetCurrentUnit(target);
			// The move-range preview is redrawn only over an occupied cell, and only when it was
			// requested.
			if (target && this.unitMoveRangeCellObject) {
				List<MoveAbility> moveAbilities;
				var range = target.ComputeReachableRange(out moveAbilities);
				this.unitMoveRangeCellObject.Set(range.Keys, ActiveCells.Layer.Move);
			}
		}

		public HashSet<Point2> ComputeTargetArea() {
			return this.unit.Battle.BattleField.ComputeRange(this.CurrentPosition.x, this.CurrentPosition.y, this.areaMin, this.areaMax, this.areaType, this.unit);
		}

		public void SetAreaColor(Color color) {
			this.areaCellObject.SetColor(color);
		}

		public void SetRangeColor(Color color) {
			this.rangeCellObject.SetColor(color);
		}

		public void SetArea(AreaType type, float areaMin, int areaMax) {
			this.areaType = type;
			this.areaMin = areaMin;
			this.areaMax = areaMax;
		}

		/// <summary>
		/// Each overlay is nulled after destruction, so a second call skips it.
		/// </summary>
		public void Release() {
			if (this.areaCellObject) {
				Object.Destroy(this.areaCellObject.gameObject);
				this.areaCellObject = null;
			}
			if (this.rangeCellObject) {
				Object.Destroy(this.rangeCellObject.gameObject);
				this.rangeCellObject = null;
			}
			if (this.zocCellObject) {
				Object.Destroy(this.zocCellObject.gameObject);
				this.zocCellObject = null;
			}
			if (this.unitMoveRangeCellObject) {
				Object.Destroy(this.unitMoveRangeCellObject.gameObject);
				this.unitMoveRangeCellObject = null;
			}
			if (this.guideWindow) {
				this.guideWindow.Hide();
				this.guideWindow = null;
			}
			this.unit.Battle.FieldClickEvent.Disable();
			this.unit.Battle.UnitSummaryWindow.SetSubject(null);
			this.unit.Battle.UnitSummaryWindow.SetTarget(null);
		}

		public void Pause() {
			this.pausing = true;
		}

		public void Unpause() {
			this.pausing = false;
		}
	}
}
