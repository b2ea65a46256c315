/*
 * Queues boxes to draw for a set time and renders them every frame with Graphics.DrawMesh. Each
 * box is a unit cube mesh stretched by the box's matrix, drawn with one material whose color is
 * set per box. The first draw call lazily builds the mesh, property block and material from the
 * Custom/HitboxVisualizer shader, and hooks rendering for both the scriptable and built-in
 * pipelines. Expired boxes are dropped during rendering, and Clear drops them all at once. All
 * state is static and shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Code.OfficeGame.BattleMode.HitBoxes
{
    /// <summary>
    /// Отрисовка хитбоксов для симуляции тайм-лайна.
    /// Использует Graphics.DrawMesh для idempotent-рендера (каждый кадр заново регистрирует меш).
    /// </summary>
    public static class HitboxDrawer
    {
        private struct ActiveBox
        {
            public Matrix4x4 Matrix;
            public Color Color;
            /// <summary>
            /// Compared with Time.unscaledTime, so boxes still expire while the game's time scale
            /// is zero.
            /// </summary>
            public float ExpireTime;
        }

        private static readonly List<ActiveBox> _boxes = new(16);

        private static Mesh _cubeMesh;
        private static Material _material;
        private static MaterialPropertyBlock _propertyBlock;
        private static bool _initialized;

        // Кэшированный ID шейдер-пропа (чтобы не вызывать Shader.PropertyToID каждый кадр)
        private static readonly int BaseColorPropId = Shader.PropertyToID("_BaseColor");

        // ────────────────────────────────────────────────────────────
        // Публичный API
        // ────────────────────────────────────────────────────────────

        public static void DrawMatrix(Matrix4x4 matrix, Color color, float duration = 1f)
        {
            // Without a material nothing is queued, so calls are dropped while the shader is
            // missing.
            EnsureInitialized();
            if (_material == null) return;
            _boxes.Add(new ActiveBox
            {
                Matrix = matrix,
                Color = color,
                ExpireTime = Time.unscaledTime + duration
            });
        }

        /// <summary>Отобразить хитбокс из BoxCollider (с учётом трансформации коллайдера).</summary>
        public static void DrawBox(BoxCollider collider, Color color, float duration = 1f)
        {
            if (collider == null) return;
            var t = collider.transform;
            var center = t.TransformPoint(collider.center);
            // The full size, not half, goes into the matrix because the cube spans -0.5 to 0.5. A
            // size of 2 along x gives a box reaching from -1 to 1 around the center.
            var size = Vector3.Scale(collider.size, t.lossyScale);
            DrawBox(center, size, t.rotation, color, duration);
        }

        /// <summary>Отобразить хитбокс по точным параметрам (для будущего переносимого использования).</summary>
        public static void DrawBox(Vector3 center, Vector3 size, Quaternion rotation, Color color, float duration = 1f)
        {
            EnsureInitialized();
            if (_material == null) return;
            _boxes.Add(new ActiveBox
            {
                Matrix = Matrix4x4.TRS(center, rotation, size),
                Color = color,
                ExpireTime = Time.unscaledTime + duration
            });
        }

        public static void Clear()
        {
            _boxes.Clear();
        }

        // ────────────────────────────────────────────────────────────
        // Инициализация и Рендеринг
        // ────────────────────────────────────────────────────────────

        private static void EnsureInitialized()
        {
            if (_initialized) return;

            // Made once, as the shader search may run again on every call.
            if (_cubeMesh == null) _cubeMesh = GenerateUnitCubeMesh();
            _propertyBlock = new MaterialPropertyBlock();

            var shader = Shader.Find("Custom/HitboxVisualizer");

            if (shader != null)
            {
                _material = new Material(shader) { hideFlags = HideFlags.HideAndDontSave };
            }
            else
            {
                Debug.LogError("[HitboxDrawer] Не найден шейдер 'Custom/HitboxVisualizer'!");
                // Returning before _initialized is set means every later draw call searches for
                // the shader again and logs the error again.
                return;
            }

            // Both hooks are added, but the legacy one renders only when no render pipeline asset
            // is active, so just one of them draws the boxes.
            RenderPipelineManager.beginContextRendering += OnRender;
            Camera.onPreCull += OnPreCullLegacy;
            _initialized = true;
        }

        private static void OnRender(ScriptableRenderContext ctx, List<Camera> cameras)
        {
            RenderBoxes();
        }
        private static void OnPreCullLegacy(Camera cam)
        {
            if (GraphicsSettings.currentRenderPipeline == null) RenderBoxes();
        }
        
        private static void RenderBoxes()
        {
            int count = _boxes.Count;
            if (count == 0) return;

            float now = Time.unscaledTime;
            // Walking backwards lets an expired box be swapped with the last one and removed in
            // constant time. The box moved into slot i came from a later index that this pass has
            // already handled. The order of boxes is not kept.
            for (int i = count - 1; i >= 0; i--)
            {
                var box = _boxes[i];
                if (now >= box.ExpireTime)
                {
                    _boxes[i] = _boxes[_boxes.Count - 1];
                    _boxes.RemoveAt(_boxes.Count - 1);
                    continue;
                }

                // One property block carries each box's color, so a single material serves every
                // color.
                _propertyBlock.SetColor(BaseColorPropId, box.Color);

                // With camera null, the mesh is drawn in every camera, but only for the current
                // frame, which is why the boxes are submitted again on each render call.
                Graphics.DrawMesh(
                    _cubeMesh,
                    box.Matrix,
                    _material,
                    layer: 0,
                    camera: null,
                    submeshIndex: 0,
                    properties: _propertyBlock,
                    castShadows: false,
                    receiveShadows: false,
                    useLightProbes: false
                );
            }
        }

        private static Mesh GenerateUnitCubeMesh()
        {
            var mesh = new Mesh { name = "Hitbox_UnitCube" };

            // Four vertices per face, 24 in all, so each face gets its own UVs.
            Vector3[] verts = {
                new(-.5f, -.5f, .5f), new(.5f, -.5f, .5f), new(.5f, .5f, .5f), new(-.5f, .5f, .5f),
                new(.5f, -.5f, -.5f), new(-.5f, -.5f, -.5f), new(-.5f, .5f, -.5f), new(.5f, .5f, -.5f),
                new(.5f, -.5f, .5f),  new(.5f, -.5f, -.5f), new(.5f, .5f, -.5f),  new(.5f, .5f, .5f),
                new(-.5f, -.5f, -.5f), new(-.5f, -.5f, .5f), new(-.5f, .5f, .5f), new(-.5f, .5f, -.5f),
                new(-.5f, .5f, .5f), new(.5f, .5f, .5f), new(.5f, .5f, -.5f), new(-.5f, .5f, -.5f),
                new(-.5f, -.5f, -.5f), new(.5f, -.5f, -.5f), new(.5f, -.5f, .5f), new(-.5f, -.5f, .5f)
            };

            Vector2[] uvs = new Vector2[24];
            int[] tris = new int[36];

            for (int f = 0; f < 6; f++)
            {
                int idx = f * 4;
                uvs[idx] = new Vector2(0, 0); uvs[idx + 1] = new Vector2(1, 0);
                uvs[idx + 2] = new Vector2(1, 1); uvs[idx + 3] = new Vector2(0, 1);
                int t = f * 6;
                // Face f uses vertices 4f to 4f+3 as two triangles. For f = 2, that means 8,10,9
                // and 8,11,10, stored at tris 12 to 17.
                tris[t] = idx; tris[t + 1] = idx + 2; tris[t + 2] = idx + 1;
                tris[t + 3] = idx; tris[t + 4] = idx + 3; tris[t + 5] = idx + 2;
            }

            mesh.vertices = verts; mesh.uv = uvs; mesh.triangles = tris;
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
