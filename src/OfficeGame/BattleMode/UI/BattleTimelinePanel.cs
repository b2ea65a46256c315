/*
 * Shows a battle timeline as a slider, frame counter, commit marker and colored event stripes, and
 * slides itself in and out of view. BindTimeline wires reactive timeline values to the widgets and
 * widget input back to timeline commands, collecting all subscriptions in one bag that the caller
 * disposes. Whenever the track is rebaked, the stripes are rebuilt and each is placed by its frame
 * as a fraction of the track's last frame, using anchors.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Code.OfficeGame.BattleMode.Timeline;
using Cysharp.Threading.Tasks;
using LitMotion;
using LitMotion.Extensions;
using R3;
using Code.Infrastructure.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.OfficeGame.BattleMode.UI
{
    /// <summary>
    /// Панель таймлайна боя: ползунок кадров, кнопки управления превью и цветные маркеры событий.
    /// Открывается и закрывается анимацией сдвига на высоту панели.
    /// </summary>
    public class BattleTimelinePanel : UIPanel
    {
        [SerializeField] private TMP_Text prevAction;
       
        /// <summary>
        /// Sets the length, in seconds, of both the open and the close slide.
        /// </summary>
        [SerializeField] private float duration = 0.35f;

        [Header("Управление ползунком")]
        [SerializeField] private Slider timelineSlider;
        [SerializeField] private Button playPauseButton;
        [SerializeField] private Button stepBackButton;
        [SerializeField] private Button stepForwardButton;
        [SerializeField] private Button returnToCommitButton;
        [SerializeField] private TMP_Text frameCounterText;

        [Header("Маркеры и цветные полосы событий")]
        [SerializeField] private RectTransform markersContainer;
        [SerializeField] private Image markerStripePrefab;
        [SerializeField] private RectTransform commitMarkerLine;
        /// <summary>
        /// GetInterruptionColor indexes this by stage minus one, clamped, so stage 1 uses the first
        /// color and stages from 3 up use the last.
        /// </summary>
        [SerializeField] private Color[] stageInterruptionColors = new Color[]
        {
            new(1f, 0.85f, 0.2f, 0.95f),
            new(1f, 0.55f, 0.2f, 0.95f),
            new(0.95f, 0.3f, 0.5f, 0.95f)
        };
        
        [SerializeField] private Color hitEventColor = new(1f, 0.3f, 0.1f, 0.9f);
        [SerializeField] private Color deathEventColor = new(0.85f, 0.05f, 0.15f, 1f);

        /// <summary>
        /// Set while a timeline frame is pushed into the slider so that the change is not sent back
        /// as a scrub.
        /// </summary>
        private bool _suppressSliderCallback;
        private MotionHandle _motionHandle;
        /// <summary>
        /// The panel owns these stripes and destroys them before each rebuild.
        /// </summary>
        private readonly List<Image> _spawnedMarkers = new();

        public void SetPreviousActionText(string text)
        {
            if (prevAction != null)
                prevAction.text = text;
        }

        /// <summary>
        /// Подключает панель к выбранному таймлайну — ползунок читает диапазон кадров, обновляет счётчик
        /// и синхронизируется с DisplayFrame; перетаскивание ползунка делает ScrubToFrame; кнопки '<>'
        /// делают шаг на 1 кадр и переключают Play/Pause, '>|' возвращает превью к committed кадру.
        /// Возвращённый IDisposable отписывает все подписки — вызывайте при смене/закрытии панели.
        /// </summary>
        public IDisposable BindTimeline(BattleTimeline timeline)
        {
            var bag = new DisposableBag();

            // Whole numbers keep the slider value an exact frame when it is cast to int for
            // scrubbing.
            timelineSlider.wholeNumbers = true;

            timeline.MaxFrame
                .Subscribe(maxFrame =>
                {
                    timelineSlider.minValue = 0f;
                    // A maximum of at least 1 keeps the slider usable when the track has no frames
                    // past 0.
                    timelineSlider.maxValue = Mathf.Max(1, maxFrame);
                    UpdateFrameCounter(timeline.DisplayFrame.CurrentValue, maxFrame);
                })
                .AddTo(ref bag);

            timeline.DisplayFrame
                .Subscribe(frame =>
                {
                    _suppressSliderCallback = true;
                    // SetValueWithoutNotify already skips the change callback; the flag guards the
                    // scrub handler as well.
                    timelineSlider.SetValueWithoutNotify(frame);
                    _suppressSliderCallback = false;
                    UpdateFrameCounter(frame, timeline.MaxFrame.CurrentValue);
                })
                .AddTo(ref bag);

            timeline.Mode
                .Subscribe(mode => timelineSlider.interactable = mode != TimelineMode.BattlePlaying)
                .AddTo(ref bag);

            timeline.OnTrackRebaked
                .Subscribe(track => RebuildMarkers(track, timeline.CommittedFrame.CurrentValue))
                .AddTo(ref bag);

            timeline.CommittedFrame
                .Subscribe(commitFrame => UpdateCommitLine(commitFrame, timeline.MaxFrame.CurrentValue))
                .AddTo(ref bag);

            timelineSlider.OnValueChangedAsObservable()
                .Subscribe(val =>
                {
                    if (_suppressSliderCallback) return;
                    timeline.ScrubToFrame((int)val);
                })
                .AddTo(ref bag);

            // Unassigned buttons are simply not wired.
            if (playPauseButton != null)
                playPauseButton.OnClickAsObservable()
                    .Subscribe(_ => timeline.TogglePreviewPlayPause())
                    .AddTo(ref bag);

            if (stepBackButton != null)
                stepBackButton.OnClickAsObservable()
                    .Subscribe(_ => timeline.StepFrame(-1))
                    .AddTo(ref bag);

            if (stepForwardButton != null)
                stepForwardButton.OnClickAsObservable()
                    .Subscribe(_ => timeline.StepFrame(1))
                    .AddTo(ref bag);

            if (returnToCommitButton != null)
                returnToCommitButton.OnClickAsObservable()
                    .Subscribe(_ => timeline.ReturnToCommittedFrame())
                    .AddTo(ref bag);

            return bag;
        }

        /// <summary>Полная перестройка маркеров интеррапта/хита/убийства — вызывается после перезапекания трека.</summary>
        private void RebuildMarkers(BattleTimelineTrack track, int committedFrame)
        {
            // Entries already destroyed elsewhere compare equal to null in Unity and are skipped.
            for (int i = 0; i < _spawnedMarkers.Count; i++)
                if (_spawnedMarkers[i] != null) Destroy(_spawnedMarkers[i].gameObject);
            _spawnedMarkers.Clear();

            // Uses a float divisor with a minimum of 1, so frame 30 on a last frame of 120 is
            // placed at 0.25.
            float maxFrame = Mathf.Max(1, track.LastFrame);
            // The commit line is updated before the prefab check, so it still moves when stripes
            // cannot be spawned.
            UpdateCommitLine(committedFrame, track.LastFrame);

            if (markerStripePrefab == null || markersContainer == null) return;

            var events = track.AllEvents;
            for (int i = 0; i < events.Count; i++)
            {
                var ev = events[i];
                // Only completions, hits and deaths get stripes; every other event type maps to
                // null and is skipped.
                var color = ev.EventType switch
                {
                    TimelineEventType.ActionCompleted => GetInterruptionColor(ev.InterruptionStage),
                    TimelineEventType.HitLanded => hitEventColor,
                    TimelineEventType.EntityDied => deathEventColor,
                    _ => (Color?)null
                };
                if (color == null) continue;

                var stripe = Instantiate(markerStripePrefab, markersContainer);
                stripe.color = color.Value;
                var rect = (RectTransform)stripe.transform;
                PlaceNormalizedX(rect, ev.Frame / maxFrame);
                _spawnedMarkers.Add(stripe);
            }
        }

        private Color GetInterruptionColor(int stage)
        {
            // Falls back to yellow when no stage colors are configured.
            if (stageInterruptionColors == null || stageInterruptionColors.Length == 0)
                return Color.yellow;
            // For example, stage 5 with three colors clamps to index 2, and stage 0 clamps to
            // index 0.
            int index = Mathf.Clamp(stage - 1, 0, stageInterruptionColors.Length - 1);
            return stageInterruptionColors[index];
        }

        private void UpdateCommitLine(int committedFrame, int maxFrame)
        {
            if (commitMarkerLine == null) return;
            // For example, committed frame 45 of 90 puts the line at 0.5.
            PlaceNormalizedX(commitMarkerLine, committedFrame / (float)Mathf.Max(1, maxFrame));
        }

        /// <summary>Размещает элемент по горизонтали по нормализованному кадру через якоря.</summary>
        private static void PlaceNormalizedX(RectTransform rect, float normalized01)
        {
            normalized01 = Mathf.Clamp01(normalized01);
            // Equal x anchors with y from 0 to 1 make the element a full-height line at that
            // fraction, and a zero anchored position places it exactly on the anchor.
            rect.anchorMin = new Vector2(normalized01, 0f);
            rect.anchorMax = new Vector2(normalized01, 1f);
            rect.anchoredPosition = Vector2.zero;
        }

        /// <summary>Обновляет надпись счетчика кадров таймлайна — вызывается при изменении MaxFrame и 
        /// DisplayFrame.</summary>
        private void UpdateFrameCounter(int current, int max)
        {
            if (frameCounterText != null)
                frameCounterText.SetText($"{current} / {max}");
        }

        public override async UniTask Open(CancellationToken cts = default)
        {
            gameObject.SetActive(true);
            // The panel starts one panel height below its resting position at anchored Y 0.
            var startY = -((RectTransform)transform).rect.height;
            _motionHandle = LMotion
                .Create(startY, 0f, duration)
                .WithEase(Ease.OutCubic)
                .WithScheduler(MotionScheduler.UpdateIgnoreTimeScale)
                .BindToAnchoredPositionY(((RectTransform)transform));
            await _motionHandle.ToUniTask(cts);
        }

        public override async UniTask Close(CancellationToken cts = default)
        {
            // Closing slides the panel back down by its own height, where opening started it. InBack
            // dips slightly before leaving.
            var targetY = -((RectTransform)transform).rect.height;
            _motionHandle = LMotion
                .Create(0f, targetY, duration)
                .WithEase(Ease.InBack)
                .WithScheduler(MotionScheduler.UpdateIgnoreTimeScale)
                .BindToAnchoredPositionY(((RectTransform)transform));
            await _motionHandle.ToUniTask(cts);
            gameObject.SetActive(false);
        }
        
    }
}
