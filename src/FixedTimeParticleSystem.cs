using UnityEngine;

namespace TORVAVIA
{
    [RequireComponent(typeof(ParticleSystem))]
    public class FixedTimeParticleSystem : MonoBehaviour
    {
        private ParticleSystem particleSystem;
        private ParticleSystem ParticleSystem { get { return particleSystem ?? (particleSystem = GetComponent<ParticleSystem>()); } }

        private void FixedUpdate()
        {
            // Steps the particle system and its children by the fixed timestep on each physics
            // update, without restarting, so it keeps pace with FixedUpdate, not the frame rate.
            ParticleSystem.Simulate(Time.fixedDeltaTime, true, false, true);
        }
    }
}
