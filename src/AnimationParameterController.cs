/*
 * Component holding one text asset set in the inspector; it has no behaviour.
 */
using UnityEngine;

namespace TORVAVIA
{
    public class AnimationParameterController : MonoBehaviour
    {
        public TextAsset flagAsset;
    }
}
