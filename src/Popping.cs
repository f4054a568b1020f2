/*
 * Animates text so characters pop upward one after another, the last character starting first and
 * the first character last. Update marks the Text dirty each frame until finished, which reruns
 * ModifyMesh; elapsed time counts from the first mesh modification. Each character is taken as six
 * vertices: those not yet started are hidden, those mid-pop are raised along a parabola, and
 * finished ones are left as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    [RequireComponent(typeof(Text))]
    public class Popping : BaseMeshEffect
    {
        /// <summary>
        /// Each character quad is two triangles, six vertices in the triangle stream.
        /// </summary>
        const int VertexCountPerChar = 6;

        [Range(0.01f, 100f)]
        public float popLength = 40f;

        [Range(0, 1)]
        public float charInterval = 0.1f;

        [Range(0.01f, 1f)]
        public float popDuration = 0.4f;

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

        float? startedTime;
        bool finished;

        void ModifyMesh(List<UIVertex> list)
        {
            // Integer division; vertices beyond the last full group of six are not touched.
            var charCount = list.Count / VertexCountPerChar;

            // Past the total duration the mesh is left unchanged and Update stops dirtying the
            // Text, so the animation does not restart by itself.
            if (ElapsedTime > GetDuration(charCount)) {
                finished = true;
                return;
            }

            for (var i = 0; i < charCount; i++) {
                // Example: 3 characters with interval 0.1 give offsets -0.2, -0.1 and 0, so the
                // last character starts at once and the first after 0.2 seconds.
                var offset = -charInterval * (charCount - 1 - i);
                var localTime = ElapsedTime + offset;
                // 指定したアニメーション時間の経過前なら、アニメーションさせない対象の文字として非表示にしておく
                if (localTime < 0) {
                    for (int j = 0; j < VertexCountPerChar; j++) {
                        var vertex = list[i * VertexCountPerChar + j];
                        vertex.color = Color.clear;
                        list[i * VertexCountPerChar + j] = vertex;
                    }
                } else if (localTime < popDuration) {
                    var t = localTime / popDuration;
                    // 4t(1 - t) rises from 0 to 1 at t = 0.5 and back to 0 at t = 1, so the peak
                    // lift equals popLength; t = 0.25 gives 0.75 × 40 = 30 with the default.
                    var v = -t * (t - 1f) * popLength * 4;
                    for (var j = 0; j < VertexCountPerChar; j++) {
                        var vertex = list[i * VertexCountPerChar + j];
                        vertex.position.y += v;
                        list[i * VertexCountPerChar + j] = vertex;
                    }
                }
                // アニメーション終了後は何もしない
            }
        }

        Text text;
        Text Text {
            get { return text ?? (text = GetComponent<Text>()); }
        }

        void Update()
        {
            if (finished)
                return;

            Text.SetAllDirty();
        }

        float ElapsedTime {
            get {
                // The clock starts on first read, which is the first mesh modification.
                if (startedTime == null)
                    startedTime = Time.time;

                return Time.time - startedTime.Value;
            }
        }

        float GetDuration(int charCount)
        {
            // Example: the defaults with 5 characters give 0.4 + 4 × 0.1 = 0.8 seconds.
            return popDuration + (charCount - 1) * charInterval;
        }
    }
}
