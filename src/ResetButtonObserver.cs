/*
 * Reloads the "Main" scene in any frame where the "Reset" input button is pressed.
 */
namespace TORVAVIA
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class ResetButtonObserver : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetButtonDown("Reset"))
            {
                SceneManager.LoadScene("Main");
            }
        }
    }
}
