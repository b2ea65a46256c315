// Stand-in for the Input System package: an actions asset read from the project's .inputactions JSON, with maps,
// actions, bindings and their performed/canceled callbacks. The devices are the host's part: it performs and
// releases actions (Perform/Release), as a key, button or mouse would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public string path;
    }

    public sealed class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new();

        public IReadOnlyList<InputActionMap> actionMaps => _maps;

        public static InputActionAsset FromJson(string json)
        {
            var asset = new InputActionAsset();
            using JsonDocument document = JsonDocument.Parse(json);
            foreach (JsonElement mapJson in document.RootElement.GetProperty("maps").EnumerateArray())
            {
                var map = new InputActionMap(mapJson.GetProperty("name").GetString());
                foreach (JsonElement actionJson in mapJson.GetProperty("actions").EnumerateArray())
                    map.Actions.Add(new InputAction(actionJson.GetProperty("name").GetString(), map));
                foreach (JsonElement bindingJson in mapJson.GetProperty("bindings").EnumerateArray())
                    map.FindAction(bindingJson.GetProperty("action").GetString(), true).Bindings
                        .Add(new InputBinding { path = bindingJson.GetProperty("path").GetString() });
                asset._maps.Add(map);
            }
            return asset;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
            _maps.FirstOrDefault(m => m.name == nameOrId)
            ?? (throwIfNotFound ? throw new ArgumentException($"No action map '{nameOrId}'.") : null);

        public void Enable()
        {
            foreach (InputActionMap map in _maps) map.Enable();
        }
    }

    public sealed class InputActionMap
    {
        internal readonly List<InputAction> Actions = new();

        public InputActionMap(string name) => this.name = name;

        public string name { get; }
        public bool enabled { get; private set; }
        public IReadOnlyList<InputAction> actions => Actions;
        public void Enable() => enabled = true;

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
            Actions.FirstOrDefault(a => a.name == actionNameOrId)
            ?? (throwIfNotFound ? throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'.") : null);
    }

    public sealed class InputAction
    {
        internal readonly List<InputBinding> Bindings = new();
        private object _value;

        internal InputAction(string name, InputActionMap map)
        {
            this.name = name;
            actionMap = map;
        }

        public string name { get; }
        public InputActionMap actionMap { get; }
        public bool enabled => actionMap.enabled;
        public IReadOnlyList<InputBinding> bindings => Bindings;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>A button reads 1 while held and 0 after; a value action reads what its control sent last.</summary>
        public TValue ReadValue<TValue>() where TValue : struct => _value is TValue value ? value : default;

        /// <summary>The device's part: the control was actuated (a key or button went down, the mouse moved).</summary>
        public void Perform(object value = null)
        {
            if (!enabled) return;
            _value = value ?? 1f;
            performed?.Invoke(new CallbackContext(this));
        }

        /// <summary>The device's part: the control went back to rest.</summary>
        public void Release()
        {
            if (!enabled) return;
            _value = null;
            canceled?.Invoke(new CallbackContext(this));
        }

        public readonly struct CallbackContext
        {
            internal CallbackContext(InputAction action) => this.action = action;
            public InputAction action { get; }
            public TValue ReadValue<TValue>() where TValue : struct => action.ReadValue<TValue>();
        }
    }
}
