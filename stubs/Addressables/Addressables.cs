// Stand-in for the Addressables package: an asset reference is its key, and loading goes through the same asset
// database as Resources. A load completes at once.
using System;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID;

        public AssetReference() { }
        public AssetReference(string guid) => m_AssetGUID = guid;

        public virtual object RuntimeKey => m_AssetGUID;
    }

    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) where TObject : Object
        {
            string address = key is AssetReference reference ? (string)reference.RuntimeKey : key as string;
            TObject asset = address == null ? null : AssetDatabase.As<TObject>(AssetDatabase.Load(address));
            Task<TObject> task = asset != null
                ? Task.FromResult(asset)
                : Task.FromException<TObject>(new InvalidOperationException($"No {typeof(TObject).Name} at address '{address}'."));
            return new AsyncOperationHandle<TObject>(new AsyncOperation<TObject>(task));
        }

        /// <summary>
        /// Release here only flags the handle so that IsValid turns false; Addressables also drops
        /// a reference count and can unload the asset.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.Operation.Released = true;
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class AsyncOperation<TObject>
    {
        public readonly Task<TObject> Task;
        public bool Released;
        public AsyncOperation(Task<TObject> task) => Task = task;
    }

    public readonly struct AsyncOperationHandle<TObject>
    {
        internal readonly AsyncOperation<TObject> Operation;
        internal AsyncOperationHandle(AsyncOperation<TObject> operation) => Operation = operation;

        public bool IsValid() => Operation is { Released: false };
        public Task<TObject> Task => Operation.Task;
    }
}

namespace Cysharp.Threading.Tasks
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    /// <summary>Stands in for UniTask's Addressables integration.</summary>
    public static class AddressablesAsyncExtensions
    {
        public static UniTask<TObject> ToUniTask<TObject>(this AsyncOperationHandle<TObject> handle) => new(handle.Task);
    }
}
