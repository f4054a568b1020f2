/*
 * Preloads the shells for every ShellType value when the component starts.
 */
using System.Collections;
using UnityEngine;

namespace TORVAVIA
{
    public class Cache : MonoBehaviour
    {
        private IEnumerator Start()
        {
            var shellTypes = System.Enum.GetValues(typeof(ShellType));
            foreach (var type in shellTypes)
            {
                // Each load is awaited before the next one starts, so the loads run one after
                // another.
                yield return Shell.LoadAsync((ShellType)type);
            }
        }
    }
}
