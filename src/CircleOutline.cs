/*
 * Draws an outline as several concentric rings of shadow copies around a UI graphic's mesh. The
 * property setters clamp the ring count, the samples on the first ring and the extra samples per
 * later ring, and mark the graphic's vertices dirty so the mesh is rebuilt. ModifyMesh spreads
 * effectDistance evenly over the rings and places each copy on an ellipse, with odd rings turned
 * by half a step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORVAVIA
{
    public class CircleOutline : ShadowVertexModifier
    {
        [SerializeField]
        private int m_circleCount = 2;
        [SerializeField]
        private int m_firstSample = 4;
        [SerializeField]
        private int m_sampleIncrement = 2;

        public int circleCount
        {
            get { return m_circleCount; }

            set
            {
                // A value set here is raised to at least one ring; ModifyMesh divides
                // effectDistance by circleCount.
                m_circleCount = Mathf.Max(value, 1);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public int firstSample
        {
            get { return m_firstSample; }

            set
            {
                m_firstSample = Mathf.Max(value, 2);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public int sampleIncrement
        {
            get { return m_sampleIncrement; }

            set
            {
                m_sampleIncrement = Mathf.Max(value, 1);
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        protected override void ModifyMesh(List<UIVertex> verts)
        {
            // Each ApplyShadow call works on the block from cursor to count, which is start
            // vertices long; moving cursor to count steps to the next block, so the original-sized
            // mesh is copied once per sample.
            int start = verts.Count;
            int cursor = 0;
            int sample = m_firstSample;
            // Example: effectDistance (4, 2) with two rings gives steps of (2, 1), so ring 1 sits
            // at radius (2, 1) and ring 2 at (4, 2).
            float deltaX = effectDistance.x / circleCount;
            float deltaY = effectDistance.y / circleCount;
            for (int i = 1; i <= m_circleCount; i++) {
                var distanceX = deltaX * i;
                var distanceY = deltaY * i;
                var deltaTheta = (Mathf.PI * 2) / sample;
                // Odd rings start half a step round and even rings at angle 0, so samples of
                // neighbouring rings interleave; a first ring of 4 samples starts at π/4.
                var theta = (i % 2) * deltaTheta * 0.5f;
                for (var j = 0; j < sample; j++) {
                    var count = cursor + start;
                    ApplyShadow(verts, effectColor, cursor, count, distanceX * Mathf.Cos(theta), distanceY * Mathf.Sin(theta));
                    cursor = count;
                    theta += deltaTheta;
                }
                // With the defaults 4 and 2, ring 1 has 4 copies and ring 2 has 6.
                sample += m_sampleIncrement;
            }
        }
    }
}
