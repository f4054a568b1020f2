/*
 * A Graphic that builds an empty mesh, so it draws nothing while keeping its rectangle for Graphic
 * raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    [DisallowMultipleComponent]
    public class Modal : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
