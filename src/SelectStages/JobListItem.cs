/*
 * Fills one job row for a ghost with the job's localized name, the ghost's ability points for that
 * job, and its unlocked-ability progress. Clicking the row passes the job to the callback, and a
 * null callback disables the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    [RequireComponent(typeof(Button))]
    public class JobListItem : MonoBehaviour {
        Button button;
        Button Button { get { return button = button ?? GetComponent<Button>(); } }
        [SerializeField] Text text = null;
        [SerializeField] Text unlockAbilityPointLabel = null;
        [SerializeField] Text unlockedAbilityCountLabel = null;
        public void Show(Job job, Ghost ghost, Action<Job> callback) {
            text.text = Localization.Get(job.DisplayName);
            unlockAbilityPointLabel.text = "AP " + ghost.UnlockAbilityPoints[job];
            int count;
            // If no entry exists for the job, TryGetValue leaves count at 0, so the label reads "0
            // / N".
            ghost.UnlockedAbilityCount.TryGetValue(job, out count);
            unlockedAbilityCountLabel.text = count + " / " + job.AbilityTreeSheet.Abilities.Count;
            // Old listeners are removed so a reused row does not fire callbacks from earlier Show
            // calls.
            Button.onClick.RemoveAllListeners();
            if (callback == null) {
                Button.interactable = false;
            } else {
                Button.interactable = true;
                Button.onClick.AddListener(() => { callback(job); });
            }
        }
    }
}
