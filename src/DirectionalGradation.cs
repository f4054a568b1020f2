/*
 * Tints a UI graphic's vertices with a linear gradient along a direction given by an angle in
 * degrees. Each vertex is projected onto the unit direction. The smallest projection keeps its
 * colour (white multiplier) and the largest is multiplied by the full colour, with vertices in
 * between blended proportionally and multiplied into their existing colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public class DirectionalGradation : BaseMeshEffect
    {
        [SerializeField, Range(0, 360)] 
        float angle = 0;
        [SerializeField]
        Color32 color = Color.white;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            // The shared pooled list is refilled from the vertex helper, edited in place, then
            // written back as triangles.
            var list = UIVerticesPool.Get();
            vh.GetUIVertexStream(list);
            ModifyMesh(list);
            vh.Clear();
            vh.AddUIVertexTriangleStream(list);
        }

        void ModifyMesh(List<UIVertex> list)
        {
            var max = float.MinValue;
            var min = float.MaxValue;

            // Angle 0 points along +x and 90 along +y.
            var direction = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));

            foreach (var vertex in list) {
                var value = vertex.position.x * direction.x + vertex.position.y * direction.y;

                max = Mathf.Max(value, max);
                min = Mathf.Min(value, min);
            }

            // When every vertex projects to the same value, InverseLerp has no range, so colours
            // are left unchanged.
            if (max == min)
                return;

            for (var i = 0; i < list.Count; i++) {
                var vertex = list[i];
                var value = vertex.position.x * direction.x + vertex.position.y * direction.y;
                var rate = Mathf.InverseLerp(min, max, value);
                var gradationColor = Color.Lerp(Color.white, color, rate);

                vertex.color = gradationColor * vertex.color;
                list[i] = vertex;
            }
        }
    }
}
