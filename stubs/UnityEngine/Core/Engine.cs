// Stand-in for the engine's player loop: one call of RunFrame is one frame of a fixed 1/60 s.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<Object> DestroyQueue = new();
        private static readonly Queue<Action> InputQueue = new();
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> Messages = new();

        /// <summary>Above zero while asset templates are built; such objects belong to no scene.</summary>
        internal static int BuildingAssets;

        /// <summary>Clears every scene and the engine's state, so a new run starts from nothing.</summary>
        public static void Boot()
        {
            DestroyQueue.Clear();
            InputQueue.Clear();
            Time.Reset();
            Random.InitState(0);
            Cursor.lockState = CursorLockMode.None;
            SceneManager.Reset();
            AssetDatabase.Reset();
            Physics.Reset();
            KinematicCharacterController.KinematicCharacterSystem.Reset();
            Graphics.Reset();
            PlayerLoopHelper.Reset();
            LitMotion.MotionDispatcher.Reset();
            EventSystems.EventSystem.current = null;
        }

        /// <summary>Input arrives at the start of the next frame, as device events do.</summary>
        public static void QueueInput(Action inputEvent) => InputQueue.Enqueue(inputEvent);

        public static void RunFrame()
        {
            PlayerLoopHelper.InstallContext();
            Time.Advance();
            SceneManager.ProcessPendingLoads();
            while (InputQueue.Count > 0) Guard(InputQueue.Dequeue());
            Physics.StepFrame();
            MonoBehaviour[] behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
                if (!b.Started && IsRunning(b)) { b.Started = true; SendMessage(b, "Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (b.Started && IsRunning(b)) SendMessage(b, "Update");
            PlayerLoopHelper.Run();
            LitMotion.MotionDispatcher.Update();
            foreach (MonoBehaviour b in ActiveBehaviours())
                if (b.Started && IsRunning(b)) SendMessage(b, "LateUpdate");
            ProcessDestroyQueue();
            Graphics.Render();
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!DestroyQueue.Contains(obj)) DestroyQueue.Add(obj);
        }

        private static void ProcessDestroyQueue()
        {
            while (DestroyQueue.Count > 0)
            {
                Object obj = DestroyQueue[0];
                DestroyQueue.RemoveAt(0);
                obj.DestroyNow();
            }
        }

        /// <summary>Calls Awake on every behaviour under the object that is active for the first time, unless the
        /// object is an asset template or its scene is still being built.</summary>
        internal static void Awaken(GameObject go)
        {
            SceneData scene = go.SceneData;
            if (scene == null || scene == SceneManager.Loading || !go.activeInHierarchy) return;
            foreach (Component c in go.Components.ToArray())
                if (c is MonoBehaviour { Awoken: false } mb && !mb.IsDestroyed)
                {
                    mb.Awoken = true;
                    SendMessage(mb, "Awake");
                }
            foreach (Transform child in go.transform.Children.ToArray()) Awaken(child.gameObject);
        }

        private static bool IsRunning(MonoBehaviour b) => !b.IsDestroyed && b.enabled && b.gameObject.activeInHierarchy;

        private static MonoBehaviour[] ActiveBehaviours() =>
            Object.FindObjectsByType<MonoBehaviour>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

        /// <summary>Calls a message method of any visibility, if the behaviour declares one; an exception is logged and
        /// the frame goes on, as in the engine.</summary>
        internal static void SendMessage(MonoBehaviour target, string message, object argument = null)
        {
            MethodInfo method = Messages.GetOrAdd((target.GetType(), message), key => FindMessage(key.Item1, key.Item2));
            if (method == null) return;
            Guard(() => method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument }));
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == message && m.GetParameters().Length <= 1) return m;
            return null;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
