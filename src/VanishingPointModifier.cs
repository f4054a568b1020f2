/*
 * Shifts the camera's vanishing point by writing the negated offset into the projection matrix's
 * third column, once at Start or on demand through Modify.
 */
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// カメラの消失点を変更するスクリプト
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class VanishingPointModifier : MonoBehaviour
    {
        [SerializeField] private Vector2 vanishingPoint = Vector2.zero;

        private void Start()
        {
            var camera = GetComponent<Camera>();
            Modify(camera, vanishingPoint);
        }

        public static void Modify(Camera camera, Vector2 vanishingPoint)
        {
            var cameraProjection = camera.projectionMatrix;
            // These entries skew x and y in proportion to depth; after the assignment the camera
            // keeps this fixed matrix until its projection is reset.
            cameraProjection.m02 = -vanishingPoint.x;
            cameraProjection.m12 = -vanishingPoint.y;
            camera.projectionMatrix = cameraProjection;
        }
    }
}
