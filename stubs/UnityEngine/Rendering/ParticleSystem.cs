// Stand-in for UnityEngine.ParticleSystem: emitted particles live for the start lifetime; their ages come from Time.time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_StartLifetime = 1f;
        private readonly List<(float time, Vector3 position)> _emitted = new();

        public int particleCount
        {
            get
            {
                _emitted.RemoveAll(p => Time.time - p.time >= m_StartLifetime);
                return _emitted.Count;
            }
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) _emitted.Add((Time.time, transform.position));
        }
    }
}
