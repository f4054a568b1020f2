/*
 * Jitters each character of a Text by a random offset within a sphere of radius 4. Update marks
 * the Text dirty once more than Interval has passed since the last time, which reruns ModifyMesh
 * and draws fresh offsets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    [RequireComponent(typeof(Text))]
    public class Vibrate : BaseMeshEffect
    {
        const float Interval = 0.067f;

        float lastModifiedTime;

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
            // Steps six vertices at a time, one character quad as two triangles; all six get the
            // same offset, so the glyph moves without distorting.
            for (var i = 0; i < list.Count; i += 6) {
                // insideUnitSphere also has a z part, so vertices shift in depth as well.
                var vibrate = Random.insideUnitSphere * 4;
                for (var j = 0; j < 6; j++) {
                    var vertex = list[i + j];
                    vertex.position += vibrate;
                    list[i + j] = vertex;
                }
            }
        }

        Text text;
        Text Text {
            get { return text ?? (text = GetComponent<Text>()); }
        }

        void Update()
        {
            // With Interval 0.067, this fires about 15 times per second.
            if (Time.time - lastModifiedTime > Interval) {
                lastModifiedTime = Time.time;
                Text.SetAllDirty();
            }
        }
    }
}
