/*
 * Instantiates UI panel prefabs loaded by addressable key and injects them from the container. It
 * can keep one instance per panel type and return it on later requests.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Reflex.Core;
using Reflex.Injectors;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Code.Infrastructure.UI
{
    public class UIFactory : IUIFactory
    {
        private const string PanelsPath = "Prefabs/UI/";

        private readonly Container _container;
        private readonly Dictionary<UIPanelType, UIPanel> _cachedPanels = new();

        public Canvas GameplayCanvas { get; }

        public UIFactory(Canvas gameplayCanvas, Container container)
        {
            GameplayCanvas = gameplayCanvas;
            _container = container;
        }

        public async UniTask<UIPanel> LoadPanel(UIPanelType type, bool cached, Transform parent)
        {
            // The last check sends a destroyed cached panel, such as one removed by Dispose, on to
            // a fresh load.
            if (cached && _cachedPanels.TryGetValue(type, out UIPanel cachedPanel) && cachedPanel)
                return cachedPanel;

            // The key is the path plus the enum name, for example Prefabs/UI/EntityHealthBar.
            GameObject prefab = await Addressables.LoadAssetAsync<GameObject>(PanelsPath + type).ToUniTask();
            GameObject instance = Object.Instantiate(prefab, parent ? parent : GameplayCanvas.transform);
            // Every component in the new hierarchy is injected before the panel is handed out.
            GameObjectInjector.InjectRecursive(instance, _container);

            var panel = instance.GetComponent<UIPanel>();
            // This also replaces a destroyed cached entry with the new panel.
            if (cached)
                _cachedPanels[type] = panel;
            return panel;
        }
    }
}
