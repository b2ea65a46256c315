// Stand-in for LitMotion's runtime: the motions in flight, stepped once a frame by the engine loop.
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace LitMotion
{
    internal abstract class Motion
    {
        public int Id;
        public float Start, Delay, Duration;
        public bool SkipValuesDuringDelay;
        public Ease Ease;
        public bool Ended;

        /// <summary>Raised once when the motion ends; the argument is true when it completed, false when cancelled.</summary>
        public event Action<bool> Finished;

        public abstract void ApplyStart();

        /// <summary>Applies the value at progress t in [0, 1]; at 1 exactly the end value.</summary>
        public abstract void Apply(float t);

        public void End(bool completed)
        {
            if (Ended) return;
            Ended = true;
            Action<bool> finished = Finished;
            Finished = null;
            finished?.Invoke(completed);
        }
    }

    internal sealed class Motion<T> : Motion
    {
        private readonly T _from, _to;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Action<T> _action;

        public Motion(T from, T to, Func<T, T, float, T> lerp, Action<T> action)
        {
            _from = from;
            _to = to;
            _lerp = lerp;
            _action = action;
        }

        public override void ApplyStart() => _action(_from);
        public override void Apply(float t) => _action(t >= 1f ? _to : _lerp(_from, _to, Easing.Evaluate(Ease, t)));
    }

    internal static class MotionDispatcher
    {
        private static readonly List<Motion> Motions = new();
        private static readonly Dictionary<int, Motion> ById = new();
        private static int _lastId;
        private static int _version = 1;

        internal static MotionHandle Add(Motion motion)
        {
            motion.Id = ++_lastId;
            motion.Start = Time.time;
            Motions.Add(motion);
            ById.Add(motion.Id, motion);
            return new MotionHandle(motion.Id, _version);
        }

        /// <summary>The motion of the handle while it is still running, else null.</summary>
        internal static Motion Find(MotionHandle handle) =>
            handle.Version == _version && ById.TryGetValue(handle.Id, out Motion motion) && !motion.Ended ? motion : null;

        internal static void Update()
        {
            foreach (Motion motion in Motions.ToArray())
                if (!motion.Ended) Step(motion);
            Motions.RemoveAll(motion =>
            {
                if (!motion.Ended) return false;
                ById.Remove(motion.Id);
                return true;
            });
        }

        private static void Step(Motion motion)
        {
            float active = Time.time - motion.Start - motion.Delay;
            try
            {
                if (active < -PlayerLoopHelper.TimeTolerance)
                {
                    if (!motion.SkipValuesDuringDelay) motion.ApplyStart();
                    return;
                }
                float t = motion.Duration <= 0f || active >= motion.Duration - PlayerLoopHelper.TimeTolerance
                    ? 1f : Mathf.Clamp01(active / motion.Duration);
                motion.Apply(t);
                if (t >= 1f) motion.End(true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                motion.End(false);
            }
        }

        internal static void Reset()
        {
            Motions.Clear();
            ById.Clear();
            _lastId = 0;
            _version++;
        }
    }
}
