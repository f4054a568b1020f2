/*
 * Base for effect components that set themselves up from an EffectParameter in OnCreated.
 */
using UnityEngine;
using TORVAVIA.Battles;

namespace TORVAVIA.AbilityEffects
{
    public abstract class AbilityEffectObject : MonoBehaviour
    {
        public abstract void OnCreated(EffectParameter parameter);
    }
}
