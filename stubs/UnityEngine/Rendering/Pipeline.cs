// Stand-in for UnityEngine.Rendering's pipeline hooks: the current pipeline asset and the per-frame render event.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public struct ScriptableRenderContext { }

    public abstract class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings
    {
        /// <summary>Null means the built-in pipeline, which calls Camera.onPreCull.</summary>
        public static RenderPipelineAsset currentRenderPipeline { get; set; }
    }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, List<Camera>> beginContextRendering;

        internal static void BeginContextRendering(List<Camera> cameras) => beginContextRendering?.Invoke(default, cameras);
    }
}
