// Stand-in for UnityEngine.Mesh and MeshFilter: geometry held as arrays, copied in and out as the engine does.
using System;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = Array.Empty<Vector3>();
        [SerializeField] private Vector2[] m_UV = Array.Empty<Vector2>();
        [SerializeField] private int[] m_Triangles = Array.Empty<int>();

        public Mesh() { }

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_UV.Clone(); set => m_UV = (Vector2[])(value ?? Array.Empty<Vector2>()).Clone(); }
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])(value ?? Array.Empty<int>()).Clone(); }
        public int subMeshCount => 1;

        // Nothing reads the bounds, so there is nothing to recalculate.
        public void RecalculateBounds() { }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }
}
