// Stand-in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: materials, shadow mode and a property block.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();
        [SerializeField] private ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        private readonly MaterialPropertyBlock _block = new(); // per-renderer overrides; not serialized, as in the engine

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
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
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        /// <summary>With no bones to pose, the baked mesh is the shared mesh as it is; with none, the mesh is emptied.</summary>
        public void BakeMesh(Mesh mesh)
        {
            mesh.vertices = m_Mesh != null ? m_Mesh.vertices : null;
            mesh.uv = m_Mesh != null ? m_Mesh.uv : null;
            mesh.triangles = m_Mesh != null ? m_Mesh.triangles : null;
            mesh.RecalculateBounds();
        }
    }
}
