/*
 * Base for camera rigs that holds the serialized camera; HalfSize is half the visible height.
 */
using UnityEngine;

namespace TORVAVIA
{
    public class CameraControllerBase : MonoBehaviour
    {
        [SerializeField]
        private Camera camera;
        public Camera Camera { get { return camera; } }
        public float CameraDistance { get { return Camera.transform.localPosition.magnitude; } }
        public float HalfSize
        {
            get
            {
                // Perspective example: distance 10 with a 90 degree field of view gives 10 *
                // tan(45) = 10.
                return Camera.orthographic
                    ? Camera.orthographicSize
                    : CameraDistance * Mathf.Tan(Mathf.Deg2Rad * Camera.fieldOfView / 2);
            }
        }
    }
}
