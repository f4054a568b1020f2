/*
 * Shows floating world text with one main label and optional stacked sub labels in the same color.
 */
namespace TORVAVIA.Battles
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Text))]
    public class UnitText : MonoBehaviour
    {
        [SerializeField]
        GameObject subLabelPrefab;

        [SerializeField]
        Transform subLabelPivot;

        Text text;
        Text Text
        {
            get { return this.text ?? (this.text = GetComponent<Text>()); }
        }

        public void Set(string str, Color color, params string[] subTexts)
        {
            this.Text.text = str;
            this.Text.color = color;

            var index = 0;
            // Each sub text gets its own label under the pivot, 0.5 units above the previous one,
            // so three sub texts sit at heights 0, 0.5 and 1.
            foreach (var t in subTexts)
            {
                var obj = Instantiate(subLabelPrefab, this.subLabelPivot, false);
                obj.transform.localPosition = new Vector3(0, 0.5f * index, 0);

                var label = obj.GetComponent<Text>();
                label.text = t;
                label.color = color;

                index++;
            }
        }
    }
}
