using System.Collections.Generic;
using UnityEngine;

namespace Code.Infrastructure.Particles
{
    /// <summary>
    /// Keeps one particle system per partition and id, made from the prefab at Prefabs/Particles/Partition/Id on
    /// first use.
    /// </summary>
    public class ParticleService : IParticleService
    {
        private readonly Dictionary<(ParticlePartition, int), ParticleSystem> _systems = new();

        public void EmitOneShot(ParticlePartitionIDPair pair, int count, Vector3 position, Quaternion rotation)
        {
            var key = (pair.Partition, pair.Id);
            if (!_systems.TryGetValue(key, out ParticleSystem system) || !system)
            {
                var prefab = Resources.Load<ParticleSystem>($"Prefabs/Particles/{pair.Partition}/{pair.Id}");
                system = Object.Instantiate(prefab);
                _systems[key] = system;
            }

            system.transform.SetPositionAndRotation(position, rotation);
            system.Emit(count);
        }
    }
}
