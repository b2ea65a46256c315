/*
 * Shows one entity's health as a screen-space panel that follows a world transform and reads its
 * values from the battle timeline. On each displayed-frame change or track rebake, it finds the
 * entity's slot and reads the health at the displayed frame and at the track's last frame. The
 * first value drives the bar and text, and the gap down to the second shows predicted loss. Open
 * and Close only toggle the game object.
 */
using System;
using System.Threading;
using Code.Infrastructure.Camera;
using Code.Infrastructure.UI;
using Code.OfficeGame.BattleMode.Timeline;
using Cysharp.Threading.Tasks;
using R3;
using Reflex.Attributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.OfficeGame.BattleMode.Health.UI
{
    public class EntityHealthPanel : UIPanel
    {
        [SerializeField] private TMP_Text healthText;
        [SerializeField] private Image healthBar;
        [SerializeField] private Image silentHealthBar;

        [SerializeField] private Color criticalColor;
        [SerializeField] private Color fullColor;
        [SerializeField] private Color deadColor;

        [Range(0.1f, 0.9f), SerializeField] private float criticalPercent;

        private Camera _camera;
        private Transform _target;

        [Inject]
        public void Construct(CameraStateMachine cameraStateMachine)
        {
            _camera = cameraStateMachine.Camera;
        }

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so the panel follows where the target
        /// ended up this frame.
        /// </summary>
        private void LateUpdate()
        {
            if (!_target || !_camera)
                return;

            var screenPoint = _camera.WorldToScreenPoint(_target.position);
            // A point with z at or below zero lies behind the camera, so the panel keeps its last
            // position instead of appearing mirrored on screen.
            if (screenPoint.z > 0) transform.position = screenPoint;
        }

        public void SetTarget(Transform target) => _target = target;
        
        /// <summary>
        /// Подписывает панель на глобальный таймлайн с привязкой строго к сущности.
        /// </summary>
        public IDisposable BindToTimeline(BattleTimeline timeline, EntityId entityId)
        {
            DisposableBag bt = default;
    
            void UpdateValues()
            {
                int slotIndex = timeline.GetSlotIndex(entityId);
                // Returns early when the entity has no slot on the timeline or the track is empty,
                // since GetFrame throws on an empty track.
                if (slotIndex < 0 || timeline.Track.FrameCount == 0) return;

                var frameData = timeline.Track.GetFrame(timeline.DisplayFrame.CurrentValue);
                var finalFrame = timeline.Track.GetFrame(timeline.Track.LastFrame);

                var viewHp = frameData.Entities[slotIndex].PhysicsAndVisuals.CurrentHealth;
                var endHp = finalFrame.Entities[slotIndex].PhysicsAndVisuals.CurrentHealth;

                ApplyHealthStatus(viewHp, endHp);
            }

            timeline.DisplayFrame.Subscribe(_ => UpdateValues()).AddTo(ref bt);
            timeline.OnTrackRebaked.Subscribe(_ => UpdateValues()).AddTo(ref bt);
            
            // Draws once right away so the panel has values before any change arrives.
            UpdateValues();
            return bt;
        }

        private void ApplyHealthStatus(HealthData viewHp, HealthData predictedEndHp)
        {
            // maxHp is at least 1, so there is no division by zero. Because it is a float, the
            // fraction is kept: 80 of 100 gives 0.8, not 0.
            float maxHp = Mathf.Max(1, viewHp.MaxHealth);
            float viewPercent = Mathf.Clamp01(viewHp.CurrentHealth / maxHp);
            float predPercent = Mathf.Clamp01(predictedEndHp.CurrentHealth / maxHp);

            if (viewHp.CurrentHealth <= 0)
            {
                healthText.color = deadColor;
                healthText.SetText("Dead");
                healthBar.fillAmount = 0;
                silentHealthBar.fillAmount = 0;
            }
            else
            {
                // While the predicted end health is lower, the bar shows it and the background bar
                // behind it the displayed health, so the band between them marks upcoming loss;
                // otherwise the background bar is hidden.
                healthBar.fillAmount = Mathf.Min(viewPercent, predPercent);
                // With max 100, displayed 80 and predicted 50, the bar fills to 0.5 and the
                // background to 0.8. With predicted 90, the bar fills to 0.8 and the background to
                // 0.
                silentHealthBar.fillAmount = predictedEndHp.CurrentHealth < viewHp.CurrentHealth ? viewPercent : 0;

                healthText.color = Color.white;
                healthText.SetText($"{viewHp.CurrentHealth}/{viewHp.MaxHealth}");
                // With criticalPercent 0.3, 30 of 100 health is drawn in criticalColor and 31 in
                // fullColor.
                healthBar.color = viewPercent <= criticalPercent ? criticalColor : fullColor;
            }
        }

        public override UniTask Open(CancellationToken cts = default)
        {
            gameObject.SetActive(true);
            return UniTask.CompletedTask;
        }

        public override UniTask Close(CancellationToken cts = default)
        {
            gameObject.SetActive(false);
            return UniTask.CompletedTask;
        }
    }
}
