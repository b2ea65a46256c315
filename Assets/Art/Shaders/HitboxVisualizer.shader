// Placeholder art: the renderer is not part of this build, so only the shader's name is read.
Shader "Custom/HitboxVisualizer"
{
}
