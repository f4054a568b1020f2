/*
 * Turns off Unity's default logger when this object starts, silencing output sent through Debug.
 */
using UnityEngine;

namespace TORVAVIA
{
    public class LogDeactivator : MonoBehaviour
    {
        void Start()
        {
            Debug.logger.logEnabled = false;
        }
    }
}
