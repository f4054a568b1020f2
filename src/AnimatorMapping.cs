/*
 * Asset listing named animation states, each with a layer index and an animation clip.
 */
using System;
using UnityEngine;

namespace TORVAVIA
{
    public class AnimatorMapping : ScriptableObject
    {
        public State[] states;

        [Serializable]
        public class State
        {
            public string name;
            public int layer;
            public AnimationClip animationClip;
        }
    }
}
