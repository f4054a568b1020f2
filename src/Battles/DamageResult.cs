/*
 * Carries one engagement's rolled damages per target and turns them into on-screen feedback:
 * floating numbers per hit, stacked state labels and animated life gauges. The caller must call
 * SetBeforeLife before damage is applied and SetAfterLife after it, each exactly once. Both fill
 * dictionaries with Add, and TryCreateGaugeAnimation compares the two snapshots unit by unit.
 * TotalDamage and states are filled in from outside while damage is applied.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORVAVIA;

namespace TORVAVIA.Battles {
    public class DamageResult {
        public readonly Dictionary<Unit, List<Damage>> damages;
        private const float GaugeAnimationDuration = 0.75f;
        private const float GaugeEasingDuration = 0.5f;
        private const float GaugeDuration = 1f;
        public readonly Dictionary<Unit, List<Addition>> states = new Dictionary<Unit, List<Addition>>();
        /// <summary>
        /// When set, successful hits show no number, but failed hits are still labelled.
        /// </summary>
        public readonly bool alwaysZeroDamage;

        public DamageResult(Dictionary<Unit, List<Damage>> damages, bool alwaysZeroDamage) {
            this.damages = damages;
            this.alwaysZeroDamage = alwaysZeroDamage;
        }

        private readonly Dictionary<Unit, int> beforeLPs = new Dictionary<Unit, int>();
        private readonly Dictionary<Unit, int> afterLPs = new Dictionary<Unit, int>();
        private readonly Dictionary<Unit, int> beforeHPs = new Dictionary<Unit, int>();
        private readonly Dictionary<Unit, int> afterHPs = new Dictionary<Unit, int>();
        public int TotalDamage { get; set; }

        public void SetBeforeLife() {
            foreach (var unit in Battle.Instance.AllUnits) {
                // Add throws on a repeated key, so a second call on the same result throws. The
                // unit set must match the one SetAfterLife sees, because the gauge step looks up
                // each after-unit in the before maps.
                beforeHPs.Add(unit, unit.HP);
                beforeLPs.Add(unit, unit.LP);
            }
        }

        public void SetAfterLife() {
            foreach (var unit in Battle.Instance.AllUnits) {
                afterHPs.Add(unit, unit.HP);
                afterLPs.Add(unit, unit.LP);
            }
        }

        public WaitForSeconds TryCreateGaugeAnimation() {
            var gauges = new Dictionary<Unit, Gauge>();
            foreach (var unit in afterHPs.Keys) {
                // Only units whose HP or LP actually changed get a gauge.
                if (beforeHPs[unit] != afterHPs[unit] || beforeLPs[unit] != afterLPs[unit]) {
                    gauges.Add(unit, unit.Battle.CreateLifeGauge(unit.gameObject));
                }
            }
            if (gauges.Count > 0) {
                TaskManager.Instance.StartCoroutine(GaugeAnimationCoroutine(gauges));
                // The caller waits 0.75 s while the coroutine runs for about a full second, so the
                // gauges are still on screen when the caller resumes. Null means nothing changed
                // and there is nothing to wait for.
                return new WaitForSeconds(GaugeAnimationDuration);
            }
            return null;
        }

        private IEnumerator GaugeAnimationCoroutine(Dictionary<Unit, Gauge> gauges) {
            var beganAt = Time.time;
            while (true) {
                var t = Time.time - beganAt;
                // Progress reaches 1 after 0.5 s and may overshoot on the last frame.
                var p = t / GaugeEasingDuration;
                foreach (var kvp in gauges) {
                    var status = kvp.Key.ComputeStatus();
                    // HP is passed as a fraction of the unit's max HP, recomputed each frame,
                    // while LP is passed as a raw count.
                    var life = Gauge.GaugeValue((float)beforeHPs[kvp.Key] / (float)status.FinalStatus[StatusType.HP], beforeLPs[kvp.Key], (float)afterHPs[kvp.Key] / (float)status.FinalStatus[StatusType.HP], afterLPs[kvp.Key], p);
                    kvp.Value.SetValue(life);
                }
                if (p >= 1f) {
                    break;
                }
                yield return null;
            }

            // The gauges hold their final values for another 0.5 s before they are destroyed.
            yield return new WaitForSeconds(GaugeEasingDuration);
            foreach (var kvp in gauges) {
                UnityEngine.Object.Destroy(kvp.Value.gameObject);
            }
        }

        /// <summary>
        /// index selects one hit across all targets; targets with fewer than index + 1 hits are
        /// skipped.
        /// </summary>
        public void CreateDamageLabel(int index) {
            foreach (var kvp in damages) {
                if (kvp.Value.Count > index) {
                    var damage = kvp.Value[index];
                    switch (damage.ResultType) {
                    case DamageResultType.Success:
                        // Damage numbers are white and heals use the heal colour.
                        if (!alwaysZeroDamage) {
                            var color = Color.white;
                            switch (damage.Type) {
                            case DamageType.Damage:
                                break;
                            case DamageType.Heal:
                                color = ColorTheme.HealNumber;
                                break;
                            default:
                                Debug.LogError("wrong damage type");
                                break;
                            }
                            kvp.Key.Battle.CreateWorldText(kvp.Key.FootPosition, damage.Text, color, damage.SubTexts);
                            if (damage.DivingAttack) {
                                kvp.Key.Battle.TotalDamageView.Show(Localization.Get("Battle.HighToLowAttackMessage"));
                            }
                        }
                        break;
                    case DamageResultType.Fail:
                        kvp.Key.Battle.CreateWorldText(kvp.Key.FootPosition, damage.Text, Color.white, damage.SubTexts);
                        break;
                    default:
                        Debug.Log("wrong damage result type");
                        break;
                    }
                }
            }
        }

        public IEnumerator CreateStateLabel() {
            var createdLabel = false;
            var messages = new List<string>();
            foreach (var kvp in states) {
                var unit = kvp.Key;
                for (var i = 0; i < kvp.Value.Count; i++) {
                    var addition = kvp.Value[i];
                    var label = addition.Label;
                    if (!string.IsNullOrEmpty(label)) {
                        messages.Add(label);
                        createdLabel = true;
                    }
                }
                // Reversing puts the last label at the unit's position (i = 0) and the first one
                // highest, each 0.5 units above the one before.
                messages.Reverse();
                for (var i = 0; i < messages.Count; i++) {
                    var text = unit.Battle.CreateWorldText(unit.transform.position + new Vector3(0f, 0.5f, 0f) * i, messages[i], Color.white, new string[0]);
                    text.transform.localScale = Vector3.one * 0.5f;
                }
                // The buffer is reused for the next unit, so it has to be emptied here.
                messages.Clear();
            }
            if (createdLabel) {
                // Waits one second only when at least one label was shown; otherwise it waits a
                // single frame.
                yield return new WaitForSeconds(1f);
            } else {
                yield return null;
            }
        }

        public int DamageCount
        {
            // Uses the hit count of the first target in the dictionary, so it requires at least
            // one entry; First throws on an empty dictionary.
            get { return damages.First().Value.Count; }
        }
    }
}
