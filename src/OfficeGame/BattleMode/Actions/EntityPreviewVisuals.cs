/*
 * Gives a battle entity a preview look for timeline scrubbing. When the viewed frame lies beyond
 * the committed frame, the entity's own renderers are tinted with the color of the current
 * interruption stage. A pool of ghost copies, baked from its skinned meshes, appears as the view
 * passes each ghost's trigger frame. Awake caches the renderers and their original materials and
 * builds the pool, and the other methods expect it to have run. BakeGhostAtStage fills a slot,
 * UpdateForTimelineFrame shows or hides the look and ghosts on each call, and HidePreviewState
 * clears every slot and restores the original look.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class EntityPreviewVisuals : MonoBehaviour
    {
        /// <summary>
        /// Size of the ghost pool and the count of valid stage indices, 0 to 13.
        /// </summary>
        public const int MaxGhostStages = 14;

        /// <summary>
        /// One tint per stage. GetStageColor clamps the stage into this array, so stages above 13
        /// share the last, white entry.
        /// </summary>
        [Header("Цвета проекции по стадиям прерываний")]
        private Color[] stageProjectionTints =
        {
            new(0f, 0.25f, 0.55f, 1f),
            new(0.15f, 0.55f, 0.9f, 1f),
            new(0.55f, 0.85f, 1f, 1f),
            new(0.1f, 0.8f, 0.75f, 1f),
            new(0.1f, 0.8f, 0.5f, 1f),
            new(0.45f, 0.85f, 0.25f, 1f),
            new(1f, 0.85f, 0.35f, 1f),
            new(1f, 0.7f, 0.2f, 1f),
            new(1f, 0.55f, 0.25f, 1f),
            new(0.95f, 0.3f, 0.3f, 1f),
            new(0.95f, 0.3f, 0.5f, 1f),
            new(0.8f, 0.35f, 0.85f, 1f),
            new(0.5f, 0.3f, 0.9f, 1f),
            new(1f, 1f, 1f, 1f)
        };

        /// <summary>
        /// Only the alpha of this color is used, and it gives baked stage ghosts their
        /// transparency; the RGB comes from the stage tint.
        /// </summary>
        [Header("Цвета статичных слепков")]
        [SerializeField]
        private Color defaultGhostTint = new(0.6f, 0.85f, 1f, 0.35f);

        /// <summary>
        /// Used as is, alpha included, for ghosts baked with isCompletingActor set.
        /// </summary>
        [SerializeField]
        private Color completedActorGhostColor = new(0.2f, 1f, 0.45f, 0.65f);

        /// <summary>
        /// While this is unset, BakeGhostAtStage returns without baking.
        /// </summary>
        [Header("Материалы MKToon")]
        [SerializeField]
        private Material snapshotGhostMaterial;

        /// <summary>
        /// When this is unset, the preview look tints the original materials through the property
        /// block instead of swapping them.
        /// </summary>
        [SerializeField]
        private Material activePreviewMaterial;

        /// <summary>
        /// Maps each skinned and plain mesh renderer found at Awake to its shared materials, which
        /// HidePreviewLook puts back.
        /// </summary>
        private readonly Dictionary<Renderer, Material[]> _originalMaterials = new();
        private SkinnedMeshRenderer[] _skinnedRenderers;
        private MeshRenderer[] _meshRenderers;

        private GhostSlot[] _ghostSlots;
        private MaterialPropertyBlock _propBlock;

        private bool _isPreviewLookApplied;
        /// <summary>
        /// -1 means no stage tint is applied; ApplyPreviewLook compares against this to skip
        /// repeated work.
        /// </summary>
        private int _currentAppliedStage = -1;

        // ================================================================
        // RUNTIME LIFECYCLE
        // ================================================================

        private void Awake()
        {
            _propBlock = new MaterialPropertyBlock();
            _skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            _meshRenderers = GetComponentsInChildren<MeshRenderer>();

            foreach (SkinnedMeshRenderer r in _skinnedRenderers)
                _originalMaterials[r] = r.sharedMaterials;
            foreach (MeshRenderer r in _meshRenderers)
                _originalMaterials[r] = r.sharedMaterials;

            InitializeGhostPool();
        }

        private static readonly int AlbedoColorId = Shader.PropertyToID("_AlbedoColor");
        private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
        private static readonly int RimColorId = Shader.PropertyToID("_RimColor");
        /// <summary>
        /// Builds MaxGhostStages inactive root objects, each with one child MeshFilter and
        /// MeshRenderer per skinned renderer. partIdx matches the index in _skinnedRenderers, and
        /// BakeGhostAtStage relies on that. The roots are created without a parent, so ghosts stay
        /// where they were baked while the entity moves.
        /// </summary>
        private void InitializeGhostPool()
        {
            _ghostSlots = new GhostSlot[MaxGhostStages];
            for (var i = 0; i < MaxGhostStages; i++)
            {
                var stageRoot = new GameObject($"{gameObject.name}_GhostStage_{i}");
                stageRoot.SetActive(false);

                int partCount = _skinnedRenderers.Length;
                var slot = new GhostSlot
                {
                    Root = stageRoot,
                    BakedMeshes = new Mesh[partCount],
                    Filters = new MeshFilter[partCount],
                    Renderers = new MeshRenderer[partCount],
                };

                for (var partIdx = 0; partIdx < partCount; partIdx++)
                {
                    var part = new GameObject($"Part_{partIdx}");
                    part.transform.SetParent(stageRoot.transform, false);

                    MeshFilter filter = part.AddComponent<MeshFilter>();
                    MeshRenderer renderer = part.AddComponent<MeshRenderer>();
                    renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                    // Each part owns its own Mesh, which every bake into this slot reuses and
                    // OnDestroy destroys.
                    var bakedMesh = new Mesh { name = $"BakedGhost_{i}_{partIdx}" };
                    filter.sharedMesh = bakedMesh;

                    slot.BakedMeshes[partIdx] = bakedMesh;
                    slot.Filters[partIdx] = filter;
                    slot.Renderers[partIdx] = renderer;
                }

                _ghostSlots[i] = slot;
            }
        }

        /// <summary>
        /// Marks every slot unused, with a trigger frame no view frame can pass, and hides it; the
        /// baked meshes are kept for the next bake.
        /// </summary>
        public void ClearAllGhosts()
        {
            if (_ghostSlots == null) return;
            foreach (GhostSlot slot in _ghostSlots)
            {
                slot.IsActiveInBake = false;
                slot.TriggerFrame = int.MaxValue;
                if (slot.Root != null) slot.Root.SetActive(false);
            }
        }

        /// <summary>
        /// Overwrites the slot for stageIndex with the current pose. An out-of-range stage or a
        /// missing ghost material leaves the slot unchanged.
        /// </summary>
        public void BakeGhostAtStage(int stageIndex, int triggerFrame, bool isCompletingActor)
        {
            if (snapshotGhostMaterial == null || stageIndex < 0 || stageIndex >= MaxGhostStages) return;

            // GhostSlot is a class, so the settings made through this local reach the pooled slot.
            GhostSlot slot = _ghostSlots[stageIndex];
            slot.TriggerFrame = triggerFrame;
            slot.IsActiveInBake = true;

            // Позиционируем корневой контейнер ровно в точку актера на момент сохранения интента
            slot.Root.transform.SetPositionAndRotation(transform.position, transform.rotation);

            // Выбираем цвет: финальный для завершившего актера или цвет стадии
            Color ghostColor = isCompletingActor
                ? completedActorGhostColor
                : GetStageColor(stageIndex, defaultGhostTint.a);

            // Запекаем все скиннед-меши актера
            for (var idx = 0; idx < _skinnedRenderers.Length; idx++)
            {
                SkinnedMeshRenderer source = _skinnedRenderers[idx];

                // Запекаем текущую скелетную позу
                source.BakeMesh(slot.BakedMeshes[idx]);

                // Совмещаем трансформацию части слепка с трансформацией исходного рендерера
                Transform filterTransform = slot.Filters[idx].transform;
                // BakeMesh produces vertices relative to the source renderer's transform, so the
                // part copies that world position and rotation to line up with it.
                filterTransform.SetPositionAndRotation(source.transform.position, source.transform.rotation);

                // Выставляем материал слепка на каждый сабмеш.
                int submeshCount = Mathf.Max(1, slot.BakedMeshes[idx].subMeshCount);
                // One ghost material per submesh, with at least one entry even for a mesh with no
                // submeshes.
                Material[] ghostMats = new Material[submeshCount];
                for (int s = 0; s < submeshCount; s++)
                {
                    ghostMats[s] = snapshotGhostMaterial;
                }
                slot.Renderers[idx].sharedMaterials = ghostMats;

                // Применяем цветовой оттенок через Property Block
                slot.Renderers[idx].GetPropertyBlock(_propBlock);
                // GetPropertyBlock first loads this renderer's own block into the shared
                // _propBlock, so values set for another renderer don't carry over.
                _propBlock.SetColor(AlbedoColorId, ghostColor);
                _propBlock.SetColor(BaseColorId, ghostColor);
                slot.Renderers[idx].SetPropertyBlock(_propBlock);
            }

            // Весь сформированный слепок сразу прячем — он покажется по ходу таймлайна
            slot.Root.SetActive(false);
        }

        /// <summary>
        /// Подсвечивает оригинального актера цветом стадии и показывает слепки, чей кадр срабатывания уже пройден.
        /// </summary>
        public void UpdateForTimelineFrame(int viewFrame, int committedFrame, int interruptionStage, bool showPreviewVisuals)
        {
            // Example: with preview on and committedFrame 20, viewFrame 21 applies the look. At
            // viewFrame 20, or with preview off, everything is hidden, though the baked slots keep
            // their data.
            bool isBeyondCommitted = showPreviewVisuals && viewFrame > committedFrame;

            // 1. Визуализация проекции оригинального актера
            if (!isBeyondCommitted)
            {
                HidePreviewLook();

                // Прячем все слепки
                for (var i = 0; i < _ghostSlots.Length; i++)
                {
                    if (_ghostSlots[i].Root.activeSelf)
                        _ghostSlots[i].Root.SetActive(false);
                }
                return;
            }

            ApplyPreviewLook(interruptionStage);

            // 2. Показываем слепки, чей кадр срабатывания пройден
            for (var i = 0; i < _ghostSlots.Length; i++)
            {
                GhostSlot slot = _ghostSlots[i];
                // Visible only strictly after the trigger: a slot with TriggerFrame 30 is hidden
                // at view frame 30 and shown from 31 on. Cleared slots never show.
                bool shouldBeVisible = slot.IsActiveInBake && viewFrame > slot.TriggerFrame;

                // SetActive is called only when the state changes, so repeated calls for the same
                // frame trigger no activation changes.
                if (slot.Root.activeSelf != shouldBeVisible)
                {
                    slot.Root.SetActive(shouldBeVisible);
                }
            }
        }

        /// <summary>
        /// Unbakes all ghosts and returns the entity to its original materials and property blocks.
        /// </summary>
        public void HidePreviewState()
        {
            ClearAllGhosts();
            HidePreviewLook();
        }

        // ================================================================
        // PREVIEW LOOK (STAGE COLORS)
        // ================================================================

        private void ApplyPreviewLook(int stage)
        {
            // Repeated calls with the same stage return early, so per-frame scrubbing re-tints
            // only when the stage changes.
            if (_isPreviewLookApplied && _currentAppliedStage == stage) return;

            _isPreviewLookApplied = true;
            _currentAppliedStage = stage;

            Color tint = GetStageColor(stage);

            foreach ((Renderer r, Material[] originals) in _originalMaterials)
            {
                if (r == null) continue;

                if (activePreviewMaterial != null)
                {
                    // A fresh array sized to the original submesh count, with every entry set to
                    // the preview material.
                    var mats = new Material[originals.Length];
                    for (var i = 0; i < mats.Length; i++)
                        mats[i] = activePreviewMaterial;
                    r.sharedMaterials = mats;
                }

                r.GetPropertyBlock(_propBlock);
                _propBlock.SetColor(AlbedoColorId, tint);
                // The rim color is the tint scaled by 1.5, alpha included: stage 0's (0, 0.25,
                // 0.55, 1) becomes (0, 0.375, 0.825, 1.5).
                _propBlock.SetColor(RimColorId, tint * 1.5f);
                r.SetPropertyBlock(_propBlock);
            }
        }

        private void HidePreviewLook()
        {
            // Does nothing unless a preview look is applied, so the per-frame hide path costs
            // little.
            if (!_isPreviewLookApplied) return;

            _isPreviewLookApplied = false;
            _currentAppliedStage = -1;

            foreach ((Renderer r, Material[] mats) in _originalMaterials)
            {
                if (r == null) continue;
                if (activePreviewMaterial != null) r.sharedMaterials = mats;
                // Passing null clears the renderer's property block, which drops the tint set in
                // ApplyPreviewLook.
                r.SetPropertyBlock(null);
            }
        }

        /// <summary>
        /// Clamps the stage into the tint array, so -3 gives index 0 and 20 gives index 13;
        /// alphaOverride replaces only the alpha.
        /// </summary>
        private Color GetStageColor(int stage, float? alphaOverride = null)
        {
            Color c = stageProjectionTints[Mathf.Clamp(stage, 0, stageProjectionTints.Length - 1)];
            if (alphaOverride.HasValue) c.a = alphaOverride.Value;
            return c;
        }

        /// <summary>
        /// The baked meshes are created in code, so they are destroyed here. Destroying the ghost
        /// roots also removes their part children.
        /// </summary>
        private void OnDestroy()
        {
            if (_ghostSlots == null) return;

            foreach (GhostSlot slot in _ghostSlots)
            {
                if (slot == null) continue;
                foreach (Mesh mesh in slot.BakedMeshes)
                    if (mesh != null) Destroy(mesh);

                if (slot.Root != null) Destroy(slot.Root);
            }
        }

        /// <summary>
        /// Pooled ghost for one stage, a class so that changes made through a local or foreach
        /// variable reach the pool entry. Its arrays are indexed like _skinnedRenderers.
        /// </summary>
        private sealed class GhostSlot
        {
            public GameObject Root;
            public Mesh[] BakedMeshes;
            public MeshFilter[] Filters;
            public MeshRenderer[] Renderers;
            public bool IsActiveInBake;
            /// <summary>
            /// int.MaxValue keeps an unbaked slot hidden for every view frame.
            /// </summary>
            public int TriggerFrame = int.MaxValue;
        }
    }
}
