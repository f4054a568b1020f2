/*
 * Sets one colour on selected vertices of a UI graphic's triangle vertex stream, replacing rather
 * than multiplying their colour. Vertex i uses mask entry i modulo the mask length, so with the
 * default mask vertices 2, 3, 6, 7, 10, 11 and so on are recoloured.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public class Gradation : BaseMeshEffect
    {
        [SerializeField]
        Color color = Color.white;

        [SerializeField]
        bool[] targetVertices = new bool[] { false, false, true, true };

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
            // A null or empty mask leaves the mesh as it is; the empty check also prevents a
            // modulo by zero below.
            if (targetVertices == null)
                return;

            if (targetVertices.Length == 0)
                return;

            for (var i = 0; i < list.Count; i++) {
                if (targetVertices[i % targetVertices.Length]) {
                    var vertex = list[i];
                    vertex.color = color;
                    list[i] = vertex;
                }
            }
        }
    }
}
