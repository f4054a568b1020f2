/*
 * Applies the chosen transparency sort mode to this object's camera once at Start; later inspector
 * changes aren't applied.
 */
using UnityEngine;

namespace TORVAVIA
{
    [RequireComponent(typeof(Camera))]
    public class TransparencySortModeSetting : MonoBehaviour
    {
        [SerializeField] private TransparencySortMode sortMode = TransparencySortMode.Default;

        private void Start()
        {
            var camera = GetComponent<Camera>();
            camera.transparencySortMode = sortMode;
        }
    }
}
