// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: materials, shadow mode and a property block.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();
        [SerializeField] private ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        private readonly MaterialPropertyBlock _block = new(); // per-renderer overrides; not serialized, as in the engine

        public ShadowCastingMode shadowCastingMode { get => m_CastShadows; set => m_CastShadows = value; }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = (Material[])(value ?? Array.Empty<Material>()).Clone();
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.CopyFrom(_block);
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) _block.Clear();
            else _block.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        /// <summary>No skinned renderer of the project holds a mesh, so the baked mesh comes out empty.</summary>
        public void BakeMesh(Mesh mesh)
        {
            mesh.vertices = null;
            mesh.uv = null;
            mesh.triangles = null;
        }
    }
}
