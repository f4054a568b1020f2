/*
 * Holds one serialized add-on effect: its kind, a chance in the range 0 to 1, and parameters
 * edited as two parallel string arrays. The arrays are turned into a key-to-value table on first
 * use, and that table also feeds the label text built by the effect's kind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVAVIA
{
    [System.Serializable]
    public class Addition
    {
        /// <summary>追加効果の種類</summary>
        [SerializeField]
        private State state;

        /// <summary>追加効果のパラメータのキー</summary>
        [SerializeField]
        private string[] parameterKeys;

        /// <summary>追加効果のパラメータの値</summary>
        [SerializeField]
        private string[] parameterValues;

        /// <summary>追加効果のパラメータのテーブル</summary>
        private Dictionary<string, object> parameters;

        /// <summary>追加効果の発生確率</summary>
        [SerializeField, Range(0f, 1f)]
        private float probability = 1f;

        /// <summary>追加効果の種類を取得します</summary>
        public State State { get { return state; } }

        public float Probability { get { return probability; } }

        /// <summary>追加効果のパラメータのテーブルを取得します</summary>
        public Dictionary<string, object> Parameters
        {
            // Builds the table once and caches it, so later edits to the arrays are not seen. It
            // needs parameterKeys to be set and parameterValues to be at least as long. A repeated
            // key makes Dictionary.Add throw.
            get
            {
                if (this.parameters == null)
                {
                    this.parameters = new Dictionary<string, object>(this.parameterKeys.Length);
                    for (int i = 0; i < this.parameterKeys.Length; i++)
                    {
                        this.parameters.Add(this.parameterKeys[i], this.parameterValues[i]);
                    }
                }
                return this.parameters;
            }
        }

        /// <summary>追加効果のラベルを取得します</summary>
        public string Label { get { return this.State.BuildLabel(this.Parameters); } }
    }
}
