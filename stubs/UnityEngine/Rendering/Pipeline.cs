// Stand-in for UnityEngine.Rendering's pipeline hooks: no pipeline is ever set, so the built-in one renders and the
// pipeline's render event never fires.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }

    public struct ScriptableRenderContext { }

    public abstract class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings
    {
        /// <summary>Null means the built-in pipeline, which calls Camera.onPreCull.</summary>
        public static RenderPipelineAsset currentRenderPipeline => null;
    }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, List<Camera>> beginContextRendering { add { } remove { } }
    }
}
