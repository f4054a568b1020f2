/*
 * Shows an ability's cast name as a banner that slides in, stays briefly, then slides out and
 * destroys itself.
 */
namespace TORVAVIA.Battles
{
    using UnityEngine;
    using UnityEngine.UI;

    public class AbilityCastWindow : MonoBehaviour
    {
        [SerializeField]
        Text text;

        const float Duration = 2;

        public void Set(string castName)
        {
            text.text = castName;
            gameObject.SetActive(true);

            // The banner slides in over 0.2 seconds from 1000 units right of where it rests.
            Vector3 pos = transform.localPosition;
            pos.x += 1000;
            Tween.Move(gameObject, 0.2f, true)
                .From(pos)
                .Local();

            Vector3 exitPos = transform.localPosition;
            exitPos.x -= 1000;
            // The exit starts at 1.8 seconds (Duration minus the 0.2 second exit), so the whole
            // show spans about 2 seconds; the check on this skips the exit if the window is
            // already destroyed.
            TaskManager.Instance.DelayOrder(
                () =>
                {
                    if (this)
                    {
                        Tween.Move(gameObject, 0.2f, true).To(exitPos).Local().OnFinished(() =>
                        {
                            Destroy(gameObject);
                        });
                    }
                },
                Duration - 0.2f);
        }
    }
}
