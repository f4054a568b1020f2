/*
 * Eases a CanvasGroup's alpha down to 0.33 while the pointer is over it and back to 1 when it
 * leaves, each with EaseTo and a 0.5 argument. Update copies the eased value into the alpha every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace TORVAVIA
{
    [RequireComponent(typeof(CanvasGroup))]
    public class TransparentCanvasGroup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private CanvasGroup canvasGroup;
        private CanvasGroup CanvasGroup {
            get { return canvasGroup ?? (canvasGroup = GetComponent<CanvasGroup>()); }
        }

        private EasingValue transparent;
        private float initialAlpha;

        public void OnPointerEnter(PointerEventData eventData) {
            transparent.EaseTo(0.33f, 0.5f);
        }
        public void OnPointerExit(PointerEventData eventData) {
            transparent.EaseTo(1.00f, 0.5f);
        }

        void OnEnable() {
            // The starting alpha is captured only on the first enable; later enables jump back to
            // that same value.
            if (transparent == null) {
                this.transparent = new EasingValue();
                initialAlpha = CanvasGroup.alpha;
            }
            transparent.JumpTo(initialAlpha);
        }

        void Update() {
            // Writes the alpha every frame, so an alpha set elsewhere is replaced.
            CanvasGroup.alpha = transparent.Value;
        }
    }
}
