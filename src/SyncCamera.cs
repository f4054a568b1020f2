/*
 * Before each cull, copies the target camera's projection settings onto this camera so both render
 * with the same projection; position and rotation are left alone.
 */
using UnityEngine;

namespace TORVAVIA
{
    [RequireComponent(typeof(Camera))]
    public class SyncCamera : MonoBehaviour
    {
        private Camera camera;
        private Camera Camera { get { return camera ?? (camera = GetComponent<Camera>()); } }

        [SerializeField] private Camera targetCamera = null;

        private void OnPreCull()
        {
            Camera.orthographic = targetCamera.orthographic;
            Camera.orthographicSize = targetCamera.orthographicSize;
            Camera.fieldOfView = targetCamera.fieldOfView;
            Camera.aspect = targetCamera.aspect;
            // Copying the matrix too carries over any custom projection on the target, such as one
            // set by VanishingPointModifier.
            Camera.projectionMatrix = targetCamera.projectionMatrix;
        }
    }
}
