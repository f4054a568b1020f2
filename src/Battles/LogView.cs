/*
 * Shows the whole battle log in a scroll view, scrolled to the bottom so the latest entries are
 * visible, and closes by destroying itself.
 */
namespace TORVAVIA.Battles
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LogView : MonoBehaviour
    {
        [SerializeField]
        Text label = null;

        [SerializeField]
        ScrollRect scrollRect = null;

        void Start()
        {
            this.label.text = Battle.Instance.Log.GetText();
            this.scrollRect.verticalNormalizedPosition = 0;
        }

        public void OnCanceled()
        {
            Destroy(gameObject);
        }
    }
}
