// Stand-in for UniTask's PlayerLoopHelper: the one pump per frame that completes yields and timers and runs continuations.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Yields, timers and posted callbacks advance only when the host calls Run, whereas UniTask's
    /// own helper hooks them into Unity's player loop at many timings.
    /// </summary>
    internal static class PlayerLoopHelper
    {
        /// <summary>Float sums of 1/60 s drift a little; a wait this close to its end counts as done.</summary>
        internal const float TimeTolerance = 1e-3f;

        private sealed class Yield { public int Frame; public TaskCompletionSource Source; public CancellationTokenRegistration Registration; }

        private sealed class Timer
        {
            public float Start, Duration;
            public TaskCompletionSource Source;
            public CancellationTokenRegistration Registration;
        }

        private static readonly Queue<(SendOrPostCallback callback, object state)> Posted = new();
        private static readonly List<Yield> Yields = new();
        private static readonly List<Timer> Timers = new();
        private static readonly LoopContext Context = new();

        /// <summary>Runs task continuations as posted callbacks of the pump.</summary>
        internal static readonly TaskScheduler Scheduler = new LoopScheduler();

        internal static void InstallContext() => SynchronizationContext.SetSynchronizationContext(Context);

        internal static void Post(SendOrPostCallback callback, object state)
        {
            lock (Posted) Posted.Enqueue((callback, state));
        }

        /// <summary>Runs the continuation from the pump once the task is done, however it ends.</summary>
        internal static void OnCompleted(Task task, Action continuation)
        {
            if (task == null) Post(static state => ((Action)state)(), continuation);
            else task.ContinueWith(static (_, state) => Engine.Guard((Action)state), continuation, CancellationToken.None,
                TaskContinuationOptions.HideScheduler, Scheduler);
        }

        internal static Task AddYield(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled(cancellationToken);
            var source = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Yields.Add(new Yield { Frame = Time.frameCount, Source = source, Registration = Cancelling(source, cancellationToken) });
            return source.Task;
        }

        /// <summary>Nothing scales time here, so a timer that ignores the time scale reads the same clock.</summary>
        internal static Task AddTimer(float duration, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return Task.FromCanceled(cancellationToken);
            var source = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Timers.Add(new Timer
            {
                Start = Time.time, Duration = duration, Source = source,
                Registration = Cancelling(source, cancellationToken)
            });
            return source.Task;
        }

        private static CancellationTokenRegistration Cancelling(TaskCompletionSource source, CancellationToken token) =>
            token.CanBeCanceled ? token.Register(() => source.TrySetCanceled(token)) : default;

        internal static void Run()
        {
            int frame = Time.frameCount;
            foreach (Yield y in Yields.ToArray())
            {
                if (y.Frame >= frame && !y.Source.Task.IsCompleted) continue;
                Yields.Remove(y);
                y.Registration.Dispose();
                y.Source.TrySetResult();
            }
            foreach (Timer t in Timers.ToArray())
            {
                if (Time.time - t.Start < t.Duration - TimeTolerance && !t.Source.Task.IsCompleted) continue;
                Timers.Remove(t);
                t.Registration.Dispose();
                t.Source.TrySetResult();
            }
            while (true)
            {
                (SendOrPostCallback callback, object state) item;
                lock (Posted)
                {
                    if (Posted.Count == 0) break;
                    item = Posted.Dequeue();
                }
                try { item.callback(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            lock (Posted) Posted.Clear();
            foreach (Yield y in Yields) y.Registration.Dispose();
            foreach (Timer t in Timers) t.Registration.Dispose();
            Yields.Clear();
            Timers.Clear();
        }

        /// <summary>Post and Send both queue the callback for the pump, as Unity's context runs them in the loop.</summary>
        private sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => PlayerLoopHelper.Post(d, state);
            /// <summary>
            /// Send returns before the callback has run, unlike Unity's context, which runs it at
            /// once on the main thread and from other threads blocks until the loop has run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => PlayerLoopHelper.Post(d, state);
            public override SynchronizationContext CreateCopy() => this;
        }

        private sealed class LoopScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task) => Post(_ => TryExecuteTask(task), null);
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;
            protected override IEnumerable<Task> GetScheduledTasks() => Array.Empty<Task>();
        }
    }
}
