// Stand-in for LitMotion's handles: a running motion known by id and dispatcher version, and groups of them.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;

namespace LitMotion
{
    public readonly struct MotionHandle
    {
        internal readonly int Id;
        internal readonly int Version;
        internal MotionHandle(int id, int version)
        {
            Id = id;
            Version = version;
        }

        public static MotionHandle None => default;

        /// <summary>True while the motion exists and has neither completed nor been cancelled.</summary>
        public bool IsActive() => MotionDispatcher.Find(this) != null;

        /// <summary>Stops the motion where it is.</summary>
        public void Cancel() => MotionDispatcher.Find(this)?.End(false);
    }

    public class CompositeMotionHandle
    {
        private readonly List<MotionHandle> _handles = new();

        public void Add(MotionHandle handle) => _handles.Add(handle);

        public void Cancel()
        {
            foreach (MotionHandle handle in _handles) handle.Cancel();
            _handles.Clear();
        }
    }

    public static class MotionHandleExtensions
    {
        public static MotionHandle AddTo(this MotionHandle handle, CompositeMotionHandle composite)
        {
            composite.Add(handle);
            return handle;
        }

        /// <summary>Completes with the motion, is cancelled when the motion is, and cancels the motion when the token
        /// is cancelled. An inactive handle gives a completed task.</summary>
        public static UniTask ToUniTask(this MotionHandle handle, CancellationToken cancellationToken = default)
        {
            Motion motion = MotionDispatcher.Find(handle);
            if (motion == null) return UniTask.CompletedTask;
            if (cancellationToken.IsCancellationRequested)
            {
                motion.End(false);
                return new UniTask(Task.FromCanceled(cancellationToken));
            }
            var source = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            CancellationTokenRegistration registration = default;
            motion.Finished += completed =>
            {
                registration.Dispose();
                if (completed) source.TrySetResult();
                else source.TrySetCanceled();
            };
            if (cancellationToken.CanBeCanceled) registration = cancellationToken.Register(() => handle.Cancel());
            return new UniTask(source.Task);
        }
    }
}
