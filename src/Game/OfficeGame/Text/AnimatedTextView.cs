/*
 * Animates one TMP text per letter with LitMotion. Each visible character fades in, with an
 * optional fall, rise or pop, stays for a lifetime, then fades out, with an optional fall, rise or
 * shrink. Letters start one delay apart, so the string ripples on and then off. While the text
 * plays, LateUpdate can turn it away from a target transform, either fully or only around the
 * vertical axis. PlayAsync returns when the last letter's fade-out ends, and ResetState clears
 * motions and text so a pooled view can be reused.
 */
using System.Threading;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using LitMotion;
using LitMotion.Extensions;
using TMPro;
using UnityEngine;

namespace Code.Game.OfficeGame.Text
{
    [RequireComponent(typeof(TMP_Text))]
    public class AnimatedTextView : MonoBehaviour
    {
        [SerializeField] private TMP_Text        _text;
        [SerializeField] private RectTransform    _rectTransform;
        
        /// <summary>
        /// Holds every motion started by PlayAsync, so one Cancel stops them all on replay, reset
        /// or destroy.
        /// </summary>
        private readonly CompositeMotionHandle  _handles = new();
        private Transform _targetTransform;
        
        /// <summary>
        /// Set by PlayAsync from the behaviour type, and cleared once letters start to disappear.
        /// </summary>
        private bool _canRotate = false;
        private bool _onlyYAxis = false;

        public void SetTarget(Transform player) => _targetTransform = player;

        private void LateUpdate()
        {
            // Sets the text's forward to the direction from the target to the text, so the text's
            // forward points away from the target.
            if (!_targetTransform || !_canRotate) return;

            var dir = transform.position - _targetTransform.position;

            if (_onlyYAxis)
            {
                // Dropping the vertical part keeps the text upright, so it turns only around the
                // world Y axis.
                dir.y = 0;
            }
            
            // Skips the turn when text and target nearly coincide, since LookRotation has no valid
            // direction for a zero vector.
            if (dir.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.LookRotation(dir);
            }
        }

        private void Reset()
        {
            // Editor Reset fills the serialized references from this object's own components.
            _text = GetComponent<TMP_Text>();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void ConfigureTransform(Vector3 worldPosition, Quaternion rotation, Vector2 rectSize)
        {
            _rectTransform.position = worldPosition;
            _rectTransform.rotation = rotation;
            _rectTransform.sizeDelta = rectSize;
        }

        // ── Публичный API для текста ─────────────────────────────────────────

        public void SetText(string text)                          => _text.SetText(text);
        public void SetText(ref Utf16ValueStringBuilder sb)       => _text.SetText(sb);
        public void SetTextFormat<T1>(string format, T1 arg1)     => _text.SetTextFormat(format, arg1);
        public void SetTextFormat<T1, T2>(string format, T1 arg1, T2 arg2) => _text.SetTextFormat(format, arg1, arg2);

        // ── Основной анимационный цикл ───────────────────────────────────────

        public async UniTask PlayAsync(
            float letterLeadDuration,
            float letterDissolveDuration,
            float letterLifetime,
            float letterDelay,
            Color color,
            TextAppearType appearType,
            TextDisappearType disappearType,
            float fallDistance,
            float maxRotationAngle,
            TextBehaviourType behaviourType,
            CancellationToken ct)

        {
            // Steel leaves _onlyYAxis as it was, which has no effect because rotation is off. A
            // value outside these three cases keeps both flags from the previous play.
            switch (behaviourType)
            {
                case TextBehaviourType.Steel:
                    _canRotate = false;
                    break;
                case TextBehaviourType.RotateHorizontal:
                    _canRotate = true;
                    _onlyYAxis = true;
                    break;
                case TextBehaviourType.Rotate:
                    _canRotate = true;
                    _onlyYAxis = false;
                    break;
            }
            
            // Cancels motions still running from an earlier play so they stop writing to the same
            // characters.
            _handles.Cancel();
            _text.color = color;

            // Forces TMP to rebuild now, so textInfo holds the new text's character data before
            // any motion binds to it.
            _text.ForceMeshUpdate();
            TMP_TextInfo textInfo  = _text.textInfo;
            int          charCount = textInfo.characterCount;
            // Empty text returns at once with nothing animated, and the service then releases the
            // view.
            if (charCount == 0) return;

            // Zero or negative durations are raised to a millisecond so every motion keeps a
            // positive length.
            float leadDuration         = Mathf.Max(0.001f, letterLeadDuration);
            float dissolveDuration     = Mathf.Max(0.001f, letterDissolveDuration);
            var   transparentColor     = new Color(color.r, color.g, color.b, 0f);
            int   visibleIndex         = 0;
            MotionHandle lastHandle    = MotionHandle.None;

            for (int i = 0; i < charCount; i++)
            {
                // Invisible characters such as spaces get no motions and do not advance the
                // stagger, but i stays the TMP character index that the bindings need.
                if (!textInfo.characterInfo[i].isVisible) continue;

                // Example with letterDelay 0.04, lead 1, lifetime 3 and dissolve 1: the third
                // visible letter (visibleIndex 2) fades in from 0.08 to 1.08 s, starts fading out
                // at 0.08 + 1 + 3 = 4.08 s, and is gone at 5.08 s.
                float appearDelay    = visibleIndex * letterDelay;
                float disappearDelay = appearDelay + leadDuration + letterLifetime;

                AddAppearMotions(i, appearDelay, leadDuration, color, transparentColor,  appearType,  fallDistance);
                // All disappear motions share one duration and their delays grow with
                // visibleIndex, so with a non-negative letterDelay the last visible letter's
                // handle ends last.
                lastHandle = AddDisappearMotions(i, disappearDelay, dissolveDuration, color, transparentColor, disappearType, fallDistance, maxRotationAngle);

                visibleIndex++;
            }

            // With no visible characters no handle was made, so there is nothing to wait for.
            if (!lastHandle.IsActive()) return;

            if (ct.CanBeCanceled)
            {
                // Linked with the view's destroy token, so destroying the view ends the waits as
                // well as the caller's cancellation.
                using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, destroyCancellationToken);
                // Lead plus lifetime is when the first letter starts fading out. From then on the
                // text stops turning and keeps its angle while it disappears. This wait ignores
                // time scale and throws if it is cancelled.
                await UniTask.WaitForSeconds(leadDuration + letterLifetime, ignoreTimeScale: true, cancellationToken: linkedCts.Token);
                
                _canRotate = false;
                
                // Cancellation during this final wait returns quietly instead of throwing.
                await lastHandle.ToUniTask(linkedCts.Token).SuppressCancellationThrow();
            }
            else
            {
                await UniTask.WaitForSeconds(leadDuration + letterLifetime, ignoreTimeScale: true, cancellationToken: destroyCancellationToken);
                
                _canRotate = false;
                
                await lastHandle.ToUniTask(destroyCancellationToken).SuppressCancellationThrow();
            }
        }

        // ── Эффекты появления ───────────────────────────────────────────────

        private void AddAppearMotions(int charIndex, float delay, float duration,
            Color targetColor, Color transparentColor,
            TextAppearType appearType, float fallDistance)
        {
            // Every appear type fades the letter in by color. Passing false as the third WithDelay
            // argument writes values during the delay, so each letter stays transparent until its
            // turn.
            LMotion.Create(transparentColor, targetColor, duration)
                .WithDelay(delay, DelayType.FirstLoop, false)
                .WithEase(Ease.OutQuad)
                .BindToTMPCharColor(_text, charIndex)
                .AddTo(_handles);

            switch (appearType)
            {
                case TextAppearType.Fall:
                    // Fall starts fallDistance above the letter's resting place and eases down to
                    // it; Rise does the same from below.
                    LMotion.Create(new Vector3(0f, fallDistance, 0f), Vector3.zero, duration)
                        .WithDelay(delay, DelayType.FirstLoop, false)
                        .WithEase(Ease.OutCubic)
                        .BindToTMPCharPosition(_text, charIndex)
                        .AddTo(_handles);
                    break;
                case TextAppearType.Rise:
                    LMotion.Create(new Vector3(0f, -fallDistance, 0f), Vector3.zero, duration)
                        .WithDelay(delay, DelayType.FirstLoop, false)
                        .WithEase(Ease.OutCubic)
                        .BindToTMPCharPosition(_text, charIndex)
                        .AddTo(_handles);
                    break;
                case TextAppearType.Pop:
                    // Pop grows the letter from zero scale, and OutBack overshoots past full size
                    // before settling.
                    LMotion.Create(Vector3.zero, Vector3.one, duration)
                        .WithDelay(delay, DelayType.FirstLoop, false)
                        .WithEase(Ease.OutBack)
                        .BindToTMPCharScale(_text, charIndex)
                        .AddTo(_handles);
                    break;
                case TextAppearType.Dissolve:
                    break;
            }
        }

        // ── Эффекты исчезновения ─────────────────────────────────────────────

        private MotionHandle AddDisappearMotions(int charIndex, float delay, float duration,
            Color startColor, Color transparentColor,
            TextDisappearType disappearType, float fallDistance, float maxRotationAngle)
        {
            MotionHandle handle;

            // Only the color fade's handle is returned, in every branch. The position, scale and
            // rotation motions share its delay and duration, so they all end together.
            switch (disappearType)
            {
                case TextDisappearType.Fall:
                    handle = LMotion.Create(startColor, transparentColor, duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InQuad)
                        .BindToTMPCharColor(_text, charIndex)
                        .AddTo(_handles);
                    LMotion.Create(Vector3.zero, new Vector3(0f, -fallDistance, 0f), duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InQuad)
                        .BindToTMPCharPosition(_text, charIndex)
                        .AddTo(_handles);
                    // Each letter gets its own random tilt around Z, between minus and plus
                    // maxRotationAngle.
                    var angle = UnityEngine.Random.Range(-maxRotationAngle, maxRotationAngle);
                    LMotion.Create(Vector3.zero, new Vector3(0f, 0f, angle), duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InQuad)
                        .BindToTMPCharEulerAngles(_text, charIndex)
                        .AddTo(_handles);
                    break;
                case TextDisappearType.Rise:
                    handle = LMotion.Create(startColor, transparentColor, duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InQuad)
                        .BindToTMPCharColor(_text, charIndex)
                        .AddTo(_handles);
                    LMotion.Create(Vector3.zero, new Vector3(0f, fallDistance, 0f), duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InCubic)
                        .BindToTMPCharPosition(_text, charIndex)
                        .AddTo(_handles);
                    break;
                case TextDisappearType.Shrink:
                    handle = LMotion.Create(startColor, transparentColor, duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InQuad)
                        .BindToTMPCharColor(_text, charIndex)
                        .AddTo(_handles);
                    // InBack first pushes the scale slightly past full size, then shrinks it to
                    // zero.
                    LMotion.Create(Vector3.one, Vector3.zero, duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InBack)
                        .BindToTMPCharScale(_text, charIndex)
                        .AddTo(_handles);
                    break;
                case TextDisappearType.Dissolve:
                // Any other disappear type falls back to a plain fade.
                default:
                    handle = LMotion.Create(startColor, transparentColor, duration)
                        .WithDelay(delay)
                        .WithEase(Ease.InQuad)
                        .BindToTMPCharColor(_text, charIndex)
                        .AddTo(_handles);
                    break;
            }

            return handle;
        }

        // ── Сброс состояния для пула ─────────────────────────────────────────

        public void ResetState()
        {
            // Run by the pool on release. It stops the motions, then clears the text and rebuilds
            // the mesh so no old letters show when the view is taken again.
            _handles.Cancel();
            _text.SetText(string.Empty);
            _text.ForceMeshUpdate();
        }

        private void OnDestroy()
        {
            // Stops this view's motions so none keep writing to a destroyed text.
            _handles.Cancel();
        }
    }
}
