// Stand-in for UnityEngine's small runtime services: Time, Debug, Application's log event, Cursor and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Every frame lasts exactly this long, so runs repeat exactly.</summary>
        public const float FrameDelta = 1f / 60f;

        // Summed in double so that long runs do not drift from whole frames.
        private static double _time;

        public static int frameCount { get; private set; }
        public static float time => (float)_time;
        /// <summary>Nothing scales time here, so the unscaled clock is the same clock.</summary>
        public static float unscaledTime => (float)_time;
        public static float unscaledDeltaTime => FrameDelta;

        internal static void Advance()
        {
            frameCount++;
            _time += FrameDelta;
        }

        internal static void Reset()
        {
            frameCount = 0;
            _time = 0d;
        }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Every Debug message goes here; with no listener it is written to the console.</summary>
        public static event LogCallback logMessageReceived;

        internal static void Log(string message, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(message, stackTrace, type);
            else (type == LogType.Log ? Console.Out : Console.Error).WriteLine(message);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Listeners get an empty stack trace for Log, LogWarning and LogError, unlike Unity, which
        /// by default passes the calling script's trace.
        /// </summary>
        public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogWarning(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Warning);
        public static void LogError(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Error);
        public static void LogException(Exception exception) =>
            Application.Log($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// The value is only stored: no system cursor is locked, confined or hidden as in Unity.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>Layer names come from the project's ProjectSettings/TagManager.asset.</summary>
    public struct LayerMask
    {
        private static string[] _layers;
        private int _mask;

        public int value { get => _mask; set => _mask = value; }
        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int mask) => new() { _mask = mask };

        public static int NameToLayer(string layerName) => Array.IndexOf(Layers, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < Layers.Length ? Layers[layer] : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        private static string[] Layers => _layers ??= ReadTagManager();

        private static string[] ReadTagManager()
        {
            var layers = new List<string>();
            bool inLayers = false;
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset")))
            {
                string trimmed = line.Trim();
                if (trimmed == "layers:") { inLayers = true; continue; }
                if (!inLayers) continue;
                if (!trimmed.StartsWith("-")) break;
                layers.Add(trimmed.Substring(1).Trim());
            }
            return layers.ToArray();
        }
    }
}
