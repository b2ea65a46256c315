// Stand-in for UniTask (Cysharp.Threading.Tasks): structs over Task whose continuations run on the engine loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }

    /// <summary>Every timing is served by the one pump, PlayerLoopHelper.Run.</summary>
    public enum PlayerLoopTiming { Update }

    /// <summary>A null task is a task that already succeeded.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        /// <summary>
        /// Because a Task sits underneath, one value can be awaited any number of times, unlike
        /// UniTask, whose pooled sources allow a single await.
        /// </summary>
        private readonly Task _task;
        internal UniTask(Task task) => _task = task;

        public static UniTask CompletedTask => default;
        public UniTaskStatus Status => StatusOf(_task);
        public Awaiter GetAwaiter() => new(_task);

        public static UniTask Yield() => new(PlayerLoopHelper.AddYield(CancellationToken.None));
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken = default) =>
            new(PlayerLoopHelper.AddYield(cancellationToken));

        /// <summary>
        /// The ignoreTimeScale and delayTiming arguments are dropped, and the timer is queued with
        /// only the duration and the token.
        /// </summary>
        public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false,
            PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            new(PlayerLoopHelper.AddTimer(duration, cancellationToken));

        /// <summary>Succeeds once the token is cancelled; a token that can never be cancelled never completes.</summary>
        public static UniTask WaitUntilCanceled(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return default;
            var source = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            cancellationToken.Register(() => source.TrySetResult());
            return new UniTask(source.Task);
        }

        /// <summary>True when the task was cancelled; any other exception still throws.</summary>
        public UniTask<bool> SuppressCancellationThrow()
        {
            if (_task == null || _task.Status == TaskStatus.RanToCompletion) return new UniTask<bool>(Task.FromResult(false));
            return new UniTask<bool>(_task.ContinueWith(t =>
            {
                if (t.IsCanceled || t.Exception?.InnerException is OperationCanceledException) return true;
                t.GetAwaiter().GetResult();
                return false;
            }, CancellationToken.None, TaskContinuationOptions.HideScheduler, PlayerLoopHelper.Scheduler));
        }

        internal static UniTaskStatus StatusOf(Task task) => task?.Status switch
        {
            null or TaskStatus.RanToCompletion => UniTaskStatus.Succeeded,
            TaskStatus.Faulted => UniTaskStatus.Faulted,
            TaskStatus.Canceled => UniTaskStatus.Canceled,
            _ => UniTaskStatus.Pending
        };

        /// <summary>Logs, from the pump, the exceptions of a task that faults, except cancellations.</summary>
        internal static void LogFaults(Task task)
        {
            if (task == null || task.Status == TaskStatus.RanToCompletion) return;
            task.ContinueWith(t =>
            {
                foreach (Exception e in t.Exception.InnerExceptions)
                    if (e is not OperationCanceledException) Debug.LogException(e);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.HideScheduler, PlayerLoopHelper.Scheduler);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task _task;
            internal Awaiter(Task task) => _task = task;
            public bool IsCompleted => _task == null || _task.IsCompleted;
            public void GetResult() => _task?.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => PlayerLoopHelper.OnCompleted(_task, continuation);
            public void UnsafeOnCompleted(Action continuation) => PlayerLoopHelper.OnCompleted(_task, continuation);
        }
    }

    /// <summary>A null task is a task that already succeeded with the default value.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> _task;
        internal UniTask(Task<T> task) => _task = task;

        public Awaiter GetAwaiter() => new(_task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task<T> _task;
            internal Awaiter(Task<T> task) => _task = task;
            public bool IsCompleted => _task == null || _task.IsCompleted;
            public T GetResult() => _task == null ? default : _task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => PlayerLoopHelper.OnCompleted(_task, continuation);
            public void UnsafeOnCompleted(Action continuation) => PlayerLoopHelper.OnCompleted(_task, continuation);
        }
    }

    /// <summary>The result of an async method that nobody awaits.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        private readonly Task _task;
        internal UniTaskVoid(Task task) => _task = task;
        /// <summary>
        /// Faults other than cancellations are logged only through this call, whereas UniTask's
        /// Forget on UniTaskVoid does nothing because its builder reports exceptions itself.
        /// </summary>
        public void Forget() => UniTask.LogFaults(_task);
    }
}
