/*
 * Each time the view is enabled, it replaces the text with the complete play log, so the log is
 * current whenever it opens.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    public class PlayLogView : MonoBehaviour {
        [SerializeField] Text text = null;

        void OnEnable() {
            text.text = GameData.Instance.PlayLog.AllLogs;
        }
    }
}
