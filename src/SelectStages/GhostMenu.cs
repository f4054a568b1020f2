/*
 * Shows a context window for one ghost at the mouse position, with actions for status, equipment,
 * ability unlocks, job change and dismissal. Show stores the ghost and a callback, sets which
 * buttons are usable, and activates the object. Activation triggers OnEnable, which places the
 * window and clamps it inside this object's rect. After the player confirms a dismissal, the ghost
 * is removed, the menu hides, and the stored callback tells the caller.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA.SelectStages {
    public class GhostMenu : MonoBehaviour {
        [SerializeField] RectTransform window = null;
        [SerializeField] EquipArticle equipArticle = null;
        [SerializeField] Button changeJobButton = null;
        [SerializeField] Button destroyButton = null;
        [SerializeField] GameObject changeJobPrefab = null;
        [SerializeField] GameObject abilityTreeSheetPrefab = null;
        Canvas Canvas {
            get {
                // The root canvas is resolved once and cached. Its camera converts the mouse
                // position, and its transform parents the ability sheets.
                return canvas
                    = canvas
                    ?? GetComponentInParent<Canvas>().rootCanvas;
            }
        }
        Canvas canvas;
        public Ghost Ghost { get; private set; }
        public void Show(Ghost ghost, Action onDestroyedCallback) {
            this.Ghost = ghost;
            this.onDestroyedCallback = onDestroyedCallback;
            changeJobButton.gameObject.SetActive(true);
            // The job-change button is always shown, but it is enabled only when the ghost can
            // change job.
            changeJobButton.interactable = ghost.JobChangable;
            destroyButton.interactable = GameData.Instance.IsRemovable(ghost);
            gameObject.SetActive(true);
        }
        Action onDestroyedCallback;
        void OnEnable() {
            { // position
                // The depth is replaced with this object's z, so the window stays on the UI plane
                // and not at the camera's depth.
                var p = Canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition); p.z = transform.position.z;
                window.position = p;
            }
            { // adjust position
                var rt = (RectTransform)window.transform;
                var corners = new Vector3[4];
                rt.GetLocalCorners(corners);
                // These are the window's edges: its local corners shifted by its local position.
                var maxX = corners.Max(a => a.x) + window.transform.localPosition.x;
                var minX = corners.Min(a => a.x) + window.transform.localPosition.x;
                var maxY = corners.Max(a => a.y) + window.transform.localPosition.y;
                var minY = corners.Min(a => a.y) + window.transform.localPosition.y;

                var boundsRect = (RectTransform)transform;
                var boundsCorners = new Vector3[4];
                boundsRect.GetLocalCorners(boundsCorners);
                var boundsMaxX = boundsCorners.Max(a => a.x);
                var boundsMinX = boundsCorners.Min(a => a.x);
                var boundsMaxY = boundsCorners.Max(a => a.y);
                var boundsMinY = boundsCorners.Min(a => a.y);

                var offset = Vector3.zero;
                // Each overflow is pushed back by the gap. For example, a window left edge at -520
                // against a bounds edge of -480 gives offset.x = 40.
                if (minX < boundsMinX) {
                    offset.x = boundsMinX - minX;
                }
                // The max-side check runs second, so if the window is wider than the bounds its
                // right edge is aligned and the left edge overflows.
                if (maxX > boundsMaxX) {
                    offset.x = boundsMaxX - maxX;
                }

                if (minY < boundsMinY) {
                    offset.y = boundsMinY - minY;
                }

                if (maxY > boundsMaxY) {
                    offset.y = boundsMaxY - maxY;
                }

                if (offset.sqrMagnitude > 0f) {
                    rt.localPosition += offset;
                }
            }
        }
        public void OnCanceled() {
            gameObject.SetActive(false);
        }
        public void OnClickedStatusButton() {
            GhostStatusWindow.Create().Set(Ghost, null, null);
        }
        public void OnClickedEquipArticleButton() {
            equipArticle.Show(Ghost);
        }
        public void OnClickedUnlockAbilityButton() {
            var sheet = UnityEngine.Object.Instantiate(abilityTreeSheetPrefab, Canvas.transform).GetComponent<AbilityTreeSheet>();
            sheet.Show(Ghost);
        }
        public void OnClickedChangeJobButton() {
            // The ghost must be able to change job. If it can, a localized notice is shown and no
            // job-change view opens.
            if (!Ghost.JobChangable) {
                return;
            }
            UIResource.Instance.CreateNotice(Localization.Get("Script.CantChangeJobInDemo"));
        }
        public void OnClickedDestroyButton() {
            // The same removability check as in Show is repeated here, so an invalid dismissal
            // only produces a notice.
            if (!GameData.Instance.IsRemovable(Ghost)) {
                UIResource.Instance.CreateNotice("このユニットは削除できません");
                return;
            }
            UIResource.Instance.CreateConfirmDialog(
                "警告！" + Environment.NewLine + "解雇したユニットは戻ってきません", "OK", "Cancel",
                () => {
                    GameData.Instance.RemoveGhost(Ghost);
                    gameObject.SetActive(false);
                    // The callback runs after removal and hiding, so the caller can rebuild its
                    // list without this ghost.
                    onDestroyedCallback();
                    return;
                });
        }
    }
}
