// Stand-in for UnityEngine.Material and MaterialPropertyBlock: a shader plus colour overrides by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;

        public Material(Shader shader) => m_Shader = shader;
        private Material() { } // material assets loaded from data
    }

    /// <summary>
    /// Only colours are kept, unlike Unity's block, which also holds floats, vectors, textures and
    /// matrices.
    /// </summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, Color> _colors = new();
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out Color c) ? c : default;
        public void Clear() => _colors.Clear();

        internal void CopyFrom(MaterialPropertyBlock source)
        {
            if (ReferenceEquals(source, this)) return;
            _colors.Clear();
            foreach (KeyValuePair<int, Color> pair in source._colors) _colors[pair.Key] = pair.Value;
        }

        internal MaterialPropertyBlock Copy()
        {
            var copy = new MaterialPropertyBlock();
            copy.CopyFrom(this);
            return copy;
        }
    }
}
