/*
 * Draws a radial fill image at the pointer to show long-tap progress. The single active instance
 * is published through a static property, and that property is cleared only when the same instance
 * is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public class LongTapImage : MonoBehaviour
    {
        [SerializeField]
        Image image;

        public static LongTapImage Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void SetValue(float value)
        {
            // A value of 0 hides the image. Any other value moves it to the mouse position and
            // uses the value as the fill amount.
            if (value == 0)
            {
                image.enabled = false;
            }
            else
            {
                transform.position = Input.mousePosition;
                image.enabled = true;
                image.fillAmount = value;
            }
        }
    }
}
