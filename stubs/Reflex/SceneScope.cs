// Stand-in for Reflex's SceneScope and its scene hook: a scene's installers build its container before anything awakes.
using System.Runtime.CompilerServices;
using Reflex.Injectors;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Reflex.Core
{
    /// <summary>Sits on a scene's GameObject with the IInstaller components; its container lives as long as it does.</summary>
    public sealed class SceneScope : MonoBehaviour
    {
        public Container Container { get; internal set; }

        private void OnDestroy() => Container?.Dispose();
    }

    internal static class SceneInjection
    {
        /// <summary>The scope of the last scene that had one; a scene without a scope is injected from its container.</summary>
        private static SceneScope _lastScope;

        [ModuleInitializer]
        internal static void Install() => SceneManager.SceneBuilt += OnSceneBuilt;

        private static void OnSceneBuilt(Scene scene)
        {
            try
            {
                GameObject[] roots = scene.GetRootGameObjects();
                SceneScope scope = null;
                foreach (GameObject root in roots)
                    if ((scope = root.GetComponentInChildren<SceneScope>(true)) != null) break;
                if (scope != null)
                {
                    var builder = new ContainerBuilder();
                    foreach (IInstaller installer in scope.GetComponents<IInstaller>()) installer.InstallBindings(builder);
                    scope.Container = builder.Build();
                    _lastScope = scope;
                }
                else if (!IsLive(_lastScope)) _lastScope = null;
                Container container = scope != null ? scope.Container : _lastScope?.Container;
                if (container == null) return;
                foreach (GameObject root in roots) GameObjectInjector.InjectRecursive(root, container);
            }
            catch (System.Exception e) { Debug.LogException(e); }
        }

        /// <summary>Not destroyed and still in a loaded scene (Engine.Boot drops scenes without destroying them).</summary>
        private static bool IsLive(SceneScope scope)
        {
            if (scope == null) return false;
            SceneData data = scope.gameObject.SceneData;
            if (data == SceneManager.DontDestroyOnLoadScene) return true;
            for (int i = 0; i < SceneManager.sceneCount; i++)
                if (SceneManager.GetSceneAt(i).Data == data) return true;
            return false;
        }
    }
}
