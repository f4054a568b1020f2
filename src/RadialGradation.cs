/*
 * Blends each vertex colour toward a target colour by its distance from a pivot, with no blend at
 * minRadius and the full colour at maxRadius, or the opposite when reverse is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public class RadialGradation : BaseMeshEffect
    {
        [SerializeField]
        private Vector3 pivot;

        [SerializeField]
        private float maxRadius = 100f;

        [SerializeField]
        private float minRadius;

        [SerializeField]
        private bool reverse;

        [SerializeField]
        private Color32 color = Color.white;

        public override void ModifyMesh(VertexHelper vh)
        {

            if (!IsActive())
                return;

            var list = UIVerticesPool.Get();
            vh.GetUIVertexStream(list);
            ModifyMesh(list);
            vh.Clear();
            vh.AddUIVertexTriangleStream(list);
        }

        void ModifyMesh(List<UIVertex> list)
        {

            for (var i = 0; i < list.Count; i++) {
                var vertex = list[i];
                // Distance is measured in the same space as the vertex positions, so the pivot is
                // relative to the graphic.
                var distance = Vector3.Distance(vertex.position, pivot);
                // Example: min 0, max 100 and distance 25 give 0.25, or 0.75 when reversed;
                // Color32.Lerp clamps t to 0..1, so vertices outside the band get the end colours.
                var lerp = (distance - minRadius) / (maxRadius - minRadius);
                if (reverse)
                    lerp = 1 - lerp;
                vertex.color = Color32.Lerp(vertex.color, color, lerp);
                list[i] = vertex;
            }
        }

    }
}
