/*
 * Sliding panel with a whole-number count slider. Awake forces whole numbers and mirrors each
 * slider value into the label, and OnDestroy disposes that subscription. Open activates the panel
 * and eases its anchored Y from minus its height up to zero. Close eases from zero to plus its
 * height and then deactivates the panel. Both run on unscaled time, so they still play when the
 * time scale is zero.
 */
using System;
using System.Threading;
using Code.Infrastructure.UI;
using Cysharp.Threading.Tasks;
using LitMotion;
using LitMotion.Extensions;
using R3;
using R3.Triggers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.OfficeGame.BattleMode.Actions.UI
{
    // Панелька выбора количества в битве при назначении WaitAction-а
    public class WaitActionCountSelectorPanel : UIPanel
    {
        /// <summary>
        /// Seconds each open or close slide takes.
        /// </summary>
        [SerializeField] private float duration;
        public Slider CountSlider => countSlider;
        [SerializeField] private Slider countSlider;
        [SerializeField] private TMP_Text countText;
        
        private MotionHandle _motionHandle;
        private IDisposable _sliderCounter;

        /// <summary>
        /// Sets the slider's bounds for the selectable count.
        /// </summary>
        public void SetRange(int min, int max)
        {
            countSlider.minValue = min;
            countSlider.maxValue = max;
        }

        private void Awake()
        {
            countSlider.wholeNumbers = true;
            
            _sliderCounter = this.countSlider
                .OnValueChangedAsObservable()
                .Subscribe(value =>
                {
                    // With wholeNumbers on, the value prints without decimals, for example 3.
                    countText.SetText(value.ToString());
                });
        }

        private void OnDestroy()
        {
            _sliderCounter.Dispose();
        }

        public override async UniTask Open(CancellationToken cts = default)
        {
            gameObject.SetActive(true);
            // Example: a panel 300 units tall starts at Y -300 and slides to 0; Close then moves
            // it from 0 to 300.
            var startY = -GetComponent<RectTransform>().rect.height;
            _motionHandle = LMotion.Create(startY, 0f, duration)
                .WithEase(Ease.OutCubic)
                .WithScheduler(MotionScheduler.UpdateIgnoreTimeScale)
                .BindToAnchoredPositionY(transform as RectTransform);
            // _motionHandle is replaced on each Open or Close; the await ends when the motion
            // completes or cts cancels it.
            await _motionHandle.ToUniTask(cts);
        }

        public override async UniTask Close(CancellationToken cts = default)
        {
            var targetY = GetComponent<RectTransform>().rect.height;
            _motionHandle = LMotion.Create(0f, targetY, duration)
                .WithEase(Ease.InBack)
                .WithScheduler(MotionScheduler.UpdateIgnoreTimeScale)
                .BindToAnchoredPositionY(transform as RectTransform);
            await _motionHandle.ToUniTask(cts);
            // The panel is deactivated only after the slide finishes.
            gameObject.SetActive(false);
        }
    }
}
