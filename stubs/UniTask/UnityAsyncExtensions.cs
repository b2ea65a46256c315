// Stand-in for UniTask's Unity extensions: awaiting an AsyncOperation such as a scene load.
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            if (asyncOperation.isDone) return default(UniTask).GetAwaiter();
            var source = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            asyncOperation.completed += _ => source.TrySetResult();
            return new UniTask(source.Task).GetAwaiter();
        }
    }
}
