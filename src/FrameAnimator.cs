/*
 * After each frame's updates, reads the StateAnimator's current state and sets the sprite the
 * animation data gives for it, only when the state changed.
 */
using TORVAVIA.Animations;
using UnityEngine;

namespace TORVAVIA
{
    [RequireComponent(typeof(StateAnimator))]
    public class FrameAnimator : MonoBehaviour
    {
        private StateAnimator controller;
        private StateAnimator Controller { get { return controller ?? (controller = GetComponent<StateAnimator>()); } }
        [SerializeField] private SpriteRenderer target;
        public IFrameAnimationData animationData;
        private string previousStateName;

        private void LateUpdate()
        {
            // Without data, previousStateName isn't updated, so data assigned later applies the
            // current state's sprite at once.
            if (animationData == null) return;

            var s = Controller.CurrentState;
            if (previousStateName != s)
            {
                previousStateName = s;
                target.sprite = animationData.GetSprite(s);
            }
        }
    }
}
