/*
 * Applies the stored config to audio and language when the scene starts.
 */
using UnityEngine;

namespace TORVAVIA
{
    public class ConfigSetter : MonoBehaviour
    {
        private void Start()
        {
            SystemData.Config.Apply();
        }
    }
}
