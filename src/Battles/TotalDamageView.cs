/*
 * Shows a total damage message that slides in from 100 units left over 0.5 seconds and hides
 * itself 4 seconds after the latest Show.
 */
namespace TORVAVIA.Battles
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Text))]
    public class TotalDamageView : MonoBehaviour
    {
        Text text;
        Text Text
        {
            get { return this.text ?? (this.text = GetComponent<Text>()); }
        }

        float willHideTime;

        Vector3? originalPosition;

        public void Show(string message)
        {
            // The resting position is captured on the first call only, so a Show during a running
            // slide still starts from the same place.
            if (this.originalPosition == null)
            {
                this.originalPosition = transform.localPosition;
            }

            gameObject.SetActive(true);
            Text.text = message;
            this.willHideTime = Time.time + 4.0f;

            Tween.Move(this.gameObject, 0.5f, true).Local().FromX(this.originalPosition.Value.x - 100).ToX(this.originalPosition.Value.x);
        }

        public void Show(int value)
        {
            this.Show("TotalDamage " + value);
        }

        void Update()
        {
            if (Time.time > this.willHideTime)
            {
                base.gameObject.SetActive(false);
            }
        }
    }
}
