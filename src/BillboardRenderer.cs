/*
 * Just before any camera renders this object, turns it to that camera's rotation, so each
 * rendering camera sees it face-on.
 */
using UnityEngine;
namespace TORVAVIA
{
    /// <summary>
    /// ビルボード
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(Renderer))]
    public class BillboardRenderer : MonoBehaviour
    {
        private void OnWillRenderObject()
        {
            transform.rotation = Camera.current.transform.rotation;
        }
    }
}
