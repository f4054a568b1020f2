/*
 * Draws an outline by adding eight shadow copies of the mesh, offset by -1, 0 or 1 times
 * effectDistance on each axis, skipping the centre.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public class Outline8 : ShadowVertexModifier
    {
        protected override void ModifyMesh(List<UIVertex> verts)
        {
            var start = verts.Count;
            var cursor = 0;
            for (var y = -1; y <= 1; y++) {
                for (var x = -1; x <= 1; x++) {
                    if (x == 0 && y == 0)
                        continue;

                    // Each pass moves the block window forward by the original vertex count, so
                    // each direction copies the original-sized mesh.
                    var count = cursor + start;
                    ApplyShadow(verts, effectColor, cursor, count, effectDistance.x * x, effectDistance.y * y);
                    cursor = count;
                }
            }
        }
    }
}
