/*
 * Map node on the stage-select screen that shows a standing unit of its shell type, visible only
 * while its Symbol is selectable. Neighbour links and their offsets are exposed for other code to
 * read.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA.SelectStages {
	[RequireComponent(typeof(Symbol))]
	public class Location : MonoBehaviour {
		[SerializeField]
		ShellType shell;
		[SerializeField]
		Location[] links;
		[SerializeField, Range(-1f, 1f)]
		float[] linkFromOffsets;
		[SerializeField, Range(-1f, 1f)]
		float[] linkToOffsets;

		Symbol symbol;
		Unit unit;

		public Location[] Links {
			get {
				return this.links;
			}
		}
		public float[] LinkFromOffsets {
			get {
				return this.linkFromOffsets;
			}
		}
		public float[] LinkToOffsets {
			get {
				return this.linkToOffsets;
			}
		}
		public Symbol Symbol {
			get {
				return symbol ?? (symbol = GetComponent<Symbol>());
			}
		}

		void Start() {
			unit = shell.Load().InstantiateUnit(transform);
			unit.transform.localPosition = new Vector3(0f, 0.01f, 0f);
			unit.PlayStandMotion();
			RefreshSymbol();
		}

		public void RefreshSymbol() {
			// unit is null until Start runs, so an earlier call does nothing and Start applies the
			// current state itself.
			if (unit) {
				unit.gameObject.SetActive(this.Symbol.IsSelectable);
			}
		}
	}
}
