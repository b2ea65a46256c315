// Stand-in for UnityEngine.Graphics: immediate draws are recorded per frame for the host's screen; nothing is rasterized.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Stand-in only: one recorded draw, with a copy of the property block as it was when drawn.</summary>
    public readonly record struct DrawCall(Mesh Mesh, Matrix4x4 Matrix, Material Material, MaterialPropertyBlock Properties);

    public static class Graphics
    {
        private static List<DrawCall> _current = new();

        /// <summary>Stand-in only: what the last rendered frame drew.</summary>
        public static IReadOnlyList<DrawCall> LastFrameDrawCalls { get; private set; } = Array.Empty<DrawCall>();

        /// <summary>Drawn in the frame being rendered (a call during Update belongs to that frame's render).</summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera = null,
            int submeshIndex = 0, MaterialPropertyBlock properties = null, bool castShadows = true,
            bool receiveShadows = true, bool useLightProbes = true)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            _current.Add(new DrawCall(mesh, matrix, material, properties?.Copy()));
        }

        /// <summary>The end of the frame: every active, enabled camera renders through Camera.onPreCull, as with the
        /// built-in pipeline, the only one here.</summary>
        internal static void Render()
        {
            foreach (Camera camera in Object.FindObjectsByType<Camera>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                if (camera.isActiveAndEnabled) Engine.Guard(() => Camera.onPreCull?.Invoke(camera));
            LastFrameDrawCalls = _current;
            _current = new List<DrawCall>();
        }

        internal static void Reset()
        {
            _current = new List<DrawCall>();
            LastFrameDrawCalls = Array.Empty<DrawCall>();
        }
    }
}
