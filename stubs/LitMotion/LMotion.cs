// Stand-in for LitMotion: tweens of float, Vector3 and Color, built with LMotion.Create and bound to a setter.
using System;
using UnityEngine;

namespace LitMotion
{
    public enum DelayType { FirstLoop }

    public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, InBack, OutBack }

    /// <summary>Nothing scales time here, so every motion reads the one clock, Time.time, whatever its scheduler.</summary>
    public sealed class MotionScheduler
    {
        public static readonly MotionScheduler UpdateIgnoreTimeScale = new();

        private MotionScheduler() { }
    }

    public static class LMotion
    {
        public static MotionBuilder<float> Create(float from, float to, float duration) => new(from, to, duration, Mathf.LerpUnclamped);
        public static MotionBuilder<Vector3> Create(Vector3 from, Vector3 to, float duration) => new(from, to, duration, Vector3.LerpUnclamped);
        public static MotionBuilder<Color> Create(Color from, Color to, float duration) => new(from, to, duration, Color.LerpUnclamped);
    }

    /// <summary>The settings of a motion not yet started; Bind starts it. Motions do not loop, so the delay type
    /// changes nothing.</summary>
    public struct MotionBuilder<T>
    {
        private readonly T _from, _to;
        private readonly float _duration;
        private readonly Func<T, T, float, T> _lerp;
        private float _delay;
        private bool _skipValuesDuringDelay;
        private Ease _ease;

        internal MotionBuilder(T from, T to, float duration, Func<T, T, float, T> lerp)
        {
            _from = from;
            _to = to;
            _duration = duration;
            _lerp = lerp;
            _delay = 0f;
            _skipValuesDuringDelay = true;
            _ease = Ease.Linear;
        }

        public MotionBuilder<T> WithDelay(float delay, DelayType delayType = DelayType.FirstLoop, bool skipValuesDuringDelay = true)
        {
            MotionBuilder<T> builder = this;
            builder._delay = delay;
            builder._skipValuesDuringDelay = skipValuesDuringDelay;
            return builder;
        }

        public MotionBuilder<T> WithEase(Ease ease)
        {
            MotionBuilder<T> builder = this;
            builder._ease = ease;
            return builder;
        }

        public MotionBuilder<T> WithScheduler(MotionScheduler scheduler) => this;

        public MotionHandle Bind(Action<T> action) => MotionDispatcher.Add(new Motion<T>(_from, _to, _lerp, action)
        {
            Duration = _duration, Delay = _delay, SkipValuesDuringDelay = _skipValuesDuringDelay, Ease = _ease
        });
    }

    /// <summary>Penner's easing curves; Back overshoots with c1 = 1.70158.</summary>
    internal static class Easing
    {
        private const float C1 = 1.70158f, C3 = C1 + 1f;

        public static float Evaluate(Ease ease, float t) => ease switch
        {
            Ease.InQuad => t * t,
            Ease.OutQuad => 1f - (1f - t) * (1f - t),
            Ease.InCubic => t * t * t,
            Ease.OutCubic => 1f - (1f - t) * (1f - t) * (1f - t),
            Ease.InBack => C3 * t * t * t - C1 * t * t,
            Ease.OutBack => 1f + C3 * (t - 1f) * (t - 1f) * (t - 1f) + C1 * (t - 1f) * (t - 1f),
            _ => t
        };
    }
}
