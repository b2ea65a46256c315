using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Infrastructure.UI
{
    /// <summary>
    /// A panel on the gameplay canvas; Dispose destroys it.
    /// </summary>
    public abstract class UIPanel : MonoBehaviour, IDisposable
    {
        public abstract UniTask Open(CancellationToken cts = default);
        public abstract UniTask Close(CancellationToken cts = default);

        public void Dispose()
        {
            if (this)
                Destroy(gameObject);
        }
    }
}
