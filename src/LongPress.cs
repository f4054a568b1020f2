/*
 * Tracks whether a left-button press on this UI object has lasted at least duration seconds, timed
 * with realtimeSinceStartup so time scale has no effect. LongPressed reads the live held time
 * while pressing and the stored final time afterwards. Exit, release and disable all end the press
 * through OnEndPress, which stores the held time and passes 0 to LongTapImage.Instance.SetValue.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TORVAVIA
{
    public class LongPress : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
    {
        public float duration = .5f;

        private bool pressing;
        private float startPressTime;
        private float pressedTime;

        void OnDisable()
        {
            OnEndPress();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            pressing = true;
            startPressTime = Time.realtimeSinceStartup;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnEndPress();
            //Dragged
            if (eventData.dragging) {
                // A press that ends while dragging is stored as zero, so it does not read as long.
                pressedTime = 0;
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            OnEndPress();
            //Dragged
            if (eventData.dragging) {
                pressedTime = 0;
            }
        }

        private float PressingTime { get { return Time.realtimeSinceStartup - startPressTime; } }
        public bool LongPressed {
            get {
                // Example: with duration 0.5, a press held 0.7 seconds reads true during the press
                // and afterwards, until a new press starts.
                return pressing ? (PressingTime >= duration) : (pressedTime >= duration);
            }
        }
        void OnEndPress() {
            if (pressing) {
                pressedTime = PressingTime;
                pressing = false;

                LongTapImage.Instance.SetValue(0);
            }
        }

    }
}
