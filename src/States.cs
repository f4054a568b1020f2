/*
 * Concrete State effects for action points, cleansing, instant death and dispelling. Each reads
 * options from an args dictionary, applies its effect in OnCreated, labels itself with its fixed
 * display name, and reports through GetHarmScore how harmful applying it would be.
 */
using System.Collections.Generic;
using System.Linq;
using TORVAVIA.Battles;

namespace TORVAVIA {
	public class APBreak : State {
		public override string DisplayName {
			get {
				return "行動値減少";
			}
		}

		public override StateTypes Type {
			get { return StateTypes.Debuff; }
		}

		public override void BeforeExecuteDamage(Unit target, Dictionary<string,object> args) {
		}

		public override void OnCreated(Unit target, Dictionary<string, object> args) {
			// 1f is passed as the default when args has no value entry. AP is floored at 0.
			var value = args.TryGetValue("value", 1f);
			target.ActionPoint = UnityEngine.Mathf.Max(0, target.ActionPoint - value);
		}

		public override float GetHarmScore(Unit target, Dictionary<string, object> args) {
			var value = args.TryGetValue("value", 1f);
			// Only AP that is actually removed counts: with 0.5 AP and a value of 1, the score is
			// 0.5*0.2 = 0.1.
			var point = UnityEngine.Mathf.Min(target.ActionPoint, value);
			return point * 0.2f;
		}

		public override string BuildLabel(Dictionary<string, object> args) {
			return this.DisplayName;
		}
	}

	public class APUp : State {
		public override string DisplayName {
			get {
				return "行動値増加";
			}
		}

		public override StateTypes Type {
			get { return StateTypes.Buff; }
		}

		public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args) {
		}

		public override void OnCreated(Unit target, Dictionary<string, object> args) {
			var value = args.TryGetValue("value", 1f);
			// No upper bound is applied here, unlike the floor of 0 in APBreak.
			target.ActionPoint += value;
		}

		public override float GetHarmScore(Unit target, Dictionary<string, object> args) {
			return 0;
		}

		public override string BuildLabel(Dictionary<string, object> args) {
			return this.DisplayName;
		}
	}

	public class Cure : State {
		public override string DisplayName {
			get {
				return "キュア";
			}
		}

		public override StateTypes Type {
			get { return StateTypes.Buff; }
		}

		public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args) {
		}

		public override void OnCreated(Unit target, Dictionary<string, object> args) {
			// Removes states flagged Harm, except immortal ones.
			target.stateManager.RemoveAllHarmStates();
		}

		public override float GetHarmScore(Unit target, Dictionary<string, object> args) {
			// Scores the benefit as a negative sum over harmful non-immortal states: HarmScores of
			// 0.4 and 0.1 give -0.5.
			var harmStatesScore = 0f;
			foreach(var a in target.stateManager.states) {
				if(a.Value.Immortal) {
					continue;
				}
				if(a.Key.HarmScore > 0) {
					harmStatesScore += -a.Key.HarmScore;
				}
			}
			return harmStatesScore;
		}

		public override string BuildLabel(Dictionary<string, object> args) {
			return this.DisplayName;
		}
	}

	public class Death : State {
		public override string DisplayName {
			get {
				return "即死";
			}
		}

		public override StateTypes Type {
			get { return StateTypes.Death; }
		}

		public override void BeforeExecuteDamage(Unit target, Dictionary<string,object> args) {
		}

		public override void OnCreated(Unit target, Dictionary<string, object> args) {
			// LP is set to zero before damage equal to the current HP is dealt.
			target.SetLPZero();
			target.ExecuteDamage(target.HP);
		}

		public override float GetHarmScore(Unit target, Dictionary<string, object> args) {
			return 1f;
		}

		public override string BuildLabel(Dictionary<string, object> args) {
			return this.DisplayName;
		}
	}

	public class Dispel : State {
		public override string DisplayName {
			get {
				return "ディスペル";
			}
		}

		public override StateTypes Type {
			get { return StateTypes.Debuff; }
		}

		public override void BeforeExecuteDamage(Unit target, Dictionary<string, object> args) {
		}

		public override void OnCreated(Unit target, Dictionary<string, object> args) {
			target.stateManager.RemoveAllHarmlessStates();
		}

		public override float GetHarmScore(Unit target, Dictionary<string, object> args) {
			// Removing buffs counts as harm: non-immortal states with HarmScores of -0.3 and 0 add
			// up to 0.3.
			var harmlessStatesScore = 0f;
			foreach(var a in target.stateManager.states) {
				if(a.Value.Immortal) {
					continue;
				}
				if(a.Key.HarmScore <= 0) {
					harmlessStatesScore += -a.Key.HarmScore;
				}
			}
			return harmlessStatesScore;
		}

		public override string BuildLabel(Dictionary<string, object> args) {
			return this.DisplayName;
		}
	}
}
