/*
 * After each frame's updates, copies the assigned camera's rotation onto this object so it faces
 * that camera, falling back to the main camera; it runs in the editor too.
 */
using UnityEngine;

namespace TORVAVIA
{
    /// <summary>
    /// ビルボード
    /// オブジェクトをカメラに向けて回転させる
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public class Billboard : MonoBehaviour
    {
        [SerializeField] private Camera camera = null;

        private void LateUpdate()
        {
            if (camera)
            {
                transform.rotation = camera.transform.rotation;
            }
            else
            {
                // With no camera assigned and no main camera, the rotation is left as it was.
                var mainCamera = Camera.main;
                if (mainCamera)
                {
                    transform.rotation = mainCamera.transform.rotation;
                }
            }
        }
    }
}
