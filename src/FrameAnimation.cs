/*
 * Asset pairing a target clip and path with sprite frames, each shown for its duration.
 */
using System;
using UnityEngine;

namespace TORVAVIA
{
    public class FrameAnimation : ScriptableObject
    {
        public AnimationClip target;
        public string path;
        public Frame[] frames;

        [Serializable]
        public class Frame
        {
            public float duration;
            public Sprite sprite;
        }
    }
}
