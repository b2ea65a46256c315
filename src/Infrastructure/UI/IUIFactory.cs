using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Code.Infrastructure.UI
{
    public interface IUIFactory
    {
        Canvas GameplayCanvas { get; }

        /// <summary>
        /// Loads and injects a panel under the parent, or under the gameplay canvas when the parent is null; a cached
        /// panel is made once and then returned again.
        /// </summary>
        UniTask<UIPanel> LoadPanel(UIPanelType type, bool cached, Transform parent);
    }
}
