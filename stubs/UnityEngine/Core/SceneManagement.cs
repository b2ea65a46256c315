// Stand-in for UnityEngine.SceneManagement: a scene is built by the builder that the host registered for its
// name, at the start of the next frame; then it is injected, awoken and reported loaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public readonly string Name;
        public readonly List<GameObject> Roots = new();
        public bool IsLoaded;
        public SceneData(string name) => Name = name;
    }

    public readonly struct Scene
    {
        internal readonly SceneData Data;
        internal Scene(SceneData data) => Data = data;
        public string name => Data?.Name;
        public bool isLoaded => Data is { IsLoaded: true };
        public GameObject[] GetRootGameObjects() => Data?.Roots.ToArray() ?? Array.Empty<GameObject>();
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action<Scene>> Builders = new();
        private static readonly List<SceneData> Scenes = new();
        private static readonly List<(string name, LoadSceneMode mode, AsyncOperation operation)> Pending = new();
        private static SceneData _active;

        internal static SceneData Loading { get; private set; }
        internal static SceneData DontDestroyOnLoadScene { get; private set; } = new("DontDestroyOnLoad");

        /// <summary>Runs for a scene after it is built and before its objects awake: the injection point.</summary>
        internal static event Action<Scene> SceneBuilt;

        public static int sceneCount => Scenes.Count;

        /// <summary>The host's part: what a scene holds, as the editor's scene file would.</summary>
        public static void RegisterBuilder(string sceneName, Action<Scene> build) => Builders[sceneName] = build;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // A name with no registered builder throws ArgumentException in this stub, whereas
            // Unity logs an error and returns null from LoadSceneAsync.
            if (!Builders.ContainsKey(sceneName))
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            var operation = new AsyncOperation();
            Pending.Add((sceneName, mode, operation));
            return operation;
        }

        public static Scene GetActiveScene() => new(_active);
        public static Scene GetSceneAt(int index) => new(Scenes[index]);
        public static Scene GetSceneByName(string name) => new(Scenes.FirstOrDefault(s => s.Name == name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            _active = scene.Data;
            return true;
        }

        internal static SceneData SceneForNewObjects() => Engine.BuildingAssets > 0 ? null : Loading ?? _active;

        internal static IEnumerable<GameObject> AllRootObjects()
        {
            foreach (SceneData scene in Scenes.ToArray())
                foreach (GameObject root in scene.Roots.ToArray()) yield return root;
            foreach (GameObject root in DontDestroyOnLoadScene.Roots.ToArray()) yield return root;
        }

        internal static void ProcessPendingLoads()
        {
            var loads = Pending.ToArray();
            Pending.Clear();
            foreach (var (name, mode, operation) in loads) Load(name, mode, operation);
        }

        private static void Load(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in Scenes)
                    foreach (GameObject root in old.Roots.ToArray()) root.DestroyNow();
                Scenes.Clear();
                _active = null;
            }
            var data = new SceneData(name);
            Scenes.Add(data);
            _active ??= data;
            var scene = new Scene(data);
            Loading = data;
            try { Builders[name](scene); }
            finally { Loading = null; }
            SceneBuilt?.Invoke(scene);
            foreach (GameObject root in data.Roots.ToArray()) Engine.Awaken(root);
            data.IsLoaded = true;
            operation.Complete();
        }

        internal static void Reset()
        {
            Scenes.Clear();
            Pending.Clear();
            _active = null;
            Loading = null;
            DontDestroyOnLoadScene = new SceneData("DontDestroyOnLoad");
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get; private set; }
        /// <summary>
        /// A handler added after Complete has run is never called in this stub, whereas Unity calls
        /// a handler registered after completion at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
