using UnityEngine;

namespace Code.Infrastructure.Particles
{
    public interface IParticleService
    {
        /// <summary>
        /// Emits count particles once, from the given pose, on the particle system kept for the pair.
        /// </summary>
        void EmitOneShot(ParticlePartitionIDPair pair, int count, Vector3 position, Quaternion rotation);
    }
}
