// Stand-in for UnityEngine.Animator: parameters and per-layer states known by hash, with crossfades; no clips play.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public enum DurationUnit { Fixed, Normalized }

    public class AnimatorControllerParameter
    {
        internal AnimatorControllerParameter(int nameHash, AnimatorControllerParameterType type)
        {
            this.nameHash = nameHash;
            this.type = type;
        }

        public int nameHash { get; }
        public AnimatorControllerParameterType type { get; }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int hash, float time)
        {
            fullPathHash = hash;
            length = Animator.StateLength;
            normalizedTime = time / length;
        }

        /// <summary>States are known only by the hash they were started with.</summary>
        public int fullPathHash { get; }
        public float normalizedTime { get; }
        public float length { get; }
    }

    public struct AnimatorTransitionInfo
    {
        internal AnimatorTransitionInfo(float duration, float elapsed)
        {
            this.duration = duration;
            normalizedTime = elapsed / duration;
        }

        public float duration { get; }
        public float normalizedTime { get; }
        public DurationUnit durationUnit => DurationUnit.Fixed;
    }

    public class Animator : Behaviour
    {
        /// <summary>With no clips every state lasts one second and loops.</summary>
        internal const float StateLength = 1f;

        private static readonly uint[] CrcTable = BuildCrcTable();

        [SerializeField] private bool m_ApplyRootMotion;
        [SerializeField] private int m_LayerCount = 1;
        [SerializeField] private string m_EntryState = "";

        private sealed class Parameter
        {
            public AnimatorControllerParameter Info;
            public float Float;
            public int Int;
            public bool Bool;
        }

        private sealed class Layer
        {
            public int State, Next;
            public float Time, NextTime, Duration, Elapsed, Weight;
            public bool InTransition;
        }

        private readonly List<Parameter> _parameters = new();
        private Layer[] _layers;

        // No clips play, so Update never moves the transform: applyRootMotion gives no displacement.
        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }
        public float speed { get; set; } = 1f;
        public int layerCount => m_LayerCount;
        public int parameterCount => _parameters.Count;

        /// <summary>A stable 32-bit hash (CRC-32 of the UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)~crc;
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        // ---- parameters: created when first set, in order ----

        public AnimatorControllerParameter GetParameter(int index) => _parameters[index].Info;
        /// <summary>
        /// Always false here, while Unity gives true for a parameter driven by an animation curve.
        /// </summary>
        public bool IsParameterControlledByCurve(int id) => false;

        private Parameter Find(int id)
        {
            foreach (Parameter p in _parameters)
                if (p.Info.nameHash == id) return p;
            return null;
        }

        private Parameter FindOrAdd(int id, AnimatorControllerParameterType type)
        {
            Parameter p = Find(id);
            if (p != null) return p;
            p = new Parameter { Info = new AnimatorControllerParameter(id, type) };
            _parameters.Add(p);
            return p;
        }

        public float GetFloat(int id) => Find(id)?.Float ?? 0f;
        public int GetInteger(int id) => Find(id)?.Int ?? 0;
        public bool GetBool(int id) => Find(id)?.Bool ?? false;
        /// <summary>
        /// Unity changes only parameters that the controller defines and warns on an unknown hash,
        /// but here the first Set of a hash adds the parameter with that type, so parameterCount
        /// grows with use.
        /// </summary>
        public void SetFloat(int id, float value) => FindOrAdd(id, AnimatorControllerParameterType.Float).Float = value;
        public void SetInteger(int id, int value) => FindOrAdd(id, AnimatorControllerParameterType.Int).Int = value;
        public void SetBool(int id, bool value) => FindOrAdd(id, AnimatorControllerParameterType.Bool).Bool = value;
        /// <summary>
        /// No transition consumes a trigger here, so it stays true until ResetTrigger, whereas
        /// Unity clears a trigger once a transition uses it.
        /// </summary>
        public void SetTrigger(int id) => FindOrAdd(id, AnimatorControllerParameterType.Trigger).Bool = true;
        public void ResetTrigger(int id) => FindOrAdd(id, AnimatorControllerParameterType.Trigger).Bool = false;

        // ---- layers and states ----

        /// <summary>Made on first use, after the serialized fields are set: layer 0 starts in the entry state with
        /// weight 1, the others in no state (hash 0) with weight 0.</summary>
        private Layer[] Layers
        {
            get
            {
                if (_layers != null) return _layers;
                _layers = new Layer[m_LayerCount];
                int entry = string.IsNullOrEmpty(m_EntryState) ? 0 : StringToHash(m_EntryState);
                for (int i = 0; i < _layers.Length; i++) _layers[i] = new Layer { State = i == 0 ? entry : 0, Weight = i == 0 ? 1f : 0f };
                return _layers;
            }
        }

        /// <summary>Layer -1 means layer 0; an index out of range gives null.</summary>
        private Layer GetLayer(int index)
        {
            // Unity reads -1 as the first layer holding that state, but with no controller here it
            // always means layer 0.
            if (index == -1) index = 0;
            return index >= 0 && index < Layers.Length ? Layers[index] : null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            GetLayer(layerIndex) is { } l ? new AnimatorStateInfo(l.State, l.Time) : default;

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) =>
            GetLayer(layerIndex) is { InTransition: true } l ? new AnimatorStateInfo(l.Next, l.NextTime) : default;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) =>
            GetLayer(layerIndex) is { InTransition: true } l ? new AnimatorTransitionInfo(l.Duration, l.Elapsed) : default;

        public bool IsInTransition(int layerIndex) => GetLayer(layerIndex)?.InTransition ?? false;
        public float GetLayerWeight(int layerIndex) => GetLayer(layerIndex)?.Weight ?? 0f;

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (GetLayer(layerIndex) is { } l) l.Weight = weight;
        }

        /// <summary>A zero duration switches at once; otherwise the next state starts at the offset and blends in.
        /// A crossfade during a transition drops that transition and starts from the current state.</summary>
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1,
            float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            if (GetLayer(layer) is not { } l) return;
            if (fixedTransitionDuration <= 0f)
            {
                l.State = stateHashName;
                l.Time = fixedTimeOffset;
                l.InTransition = false;
                return;
            }
            l.InTransition = true;
            l.Next = stateHashName;
            l.NextTime = fixedTimeOffset;
            l.Duration = fixedTransitionDuration;
            l.Elapsed = normalizedTransitionTime * fixedTransitionDuration;
        }

        /// <summary>Switches at once; an unspecified time starts another state at 0 and keeps the same state's time.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (GetLayer(layer) is not { } l) return;
            if (!float.IsNegativeInfinity(normalizedTime)) l.Time = normalizedTime * StateLength;
            else if (l.State != stateNameHash) l.Time = 0f;
            l.State = stateNameHash;
            l.InTransition = false;
        }

        public void Update(float deltaTime)
        {
            // No controller transitions are evaluated, so parameter values never move a layer to
            // another state, unlike Unity, and states change only through Play and the crossfades
            // started by code.
            deltaTime *= speed;
            foreach (Layer l in Layers)
            {
                l.Time += deltaTime;
                if (!l.InTransition) continue;
                l.NextTime += deltaTime;
                l.Elapsed += deltaTime;
                if (l.Elapsed < l.Duration) continue;
                l.State = l.Next;
                l.Time = l.NextTime;
                l.InTransition = false;
            }
        }
    }
}
