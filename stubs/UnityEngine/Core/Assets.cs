// Stand-in for the engine's asset database and Resources: the project's data files under Assets/ (copied next to
// the binaries) are loaded by key, the path without its extension. A .json file names the type and its serialized
// fields, or holds a prefab as a tree of GameObjects with components; a reference field names a path inside the
// same prefab ({"ref": "Body/Hand"}) or another asset's key ({"asset": "Prefabs/Marker"}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// The key is looked up under the whole Assets folder copied next to the binaries, unlike
        /// Unity, whose Resources.Load searches only folders named Resources. As in Unity, a
        /// missing key gives null, and so does an asset that is neither a T nor a prefab carrying a
        /// T.
        /// </summary>
        public static T Load<T>(string path) where T : Object => AssetDatabase.As<T>(AssetDatabase.Load(path));

        public static T[] LoadAll<T>(string path) where T : Object =>
            AssetDatabase.KeysIn(path).Select(key => AssetDatabase.As<T>(AssetDatabase.Load(key))).Where(a => a != null).ToArray();
    }

    internal static class AssetDatabase
    {
        private static readonly Dictionary<string, Object> Loaded = new();
        private static Dictionary<string, Type> _types;

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Assets");

        public static T As<T>(Object asset) where T : Object =>
            asset as T ?? (typeof(Component).IsAssignableFrom(typeof(T)) && asset is GameObject go ? go.GetComponent<T>() : null);

        public static IEnumerable<string> KeysIn(string folder)
        {
            string directory = Path.Combine(Root, folder);
            if (!Directory.Exists(directory)) return Array.Empty<string>();
            return Directory.GetFiles(directory).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => folder.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f));
        }

        /// <summary>A new run loads its assets anew, so nothing of an earlier run (such as input bindings) carries over.</summary>
        internal static void Reset() => Loaded.Clear();

        /// <summary>Loads once per key; returns null when no file has that key.</summary>
        public static Object Load(string key)
        {
            if (Loaded.TryGetValue(key, out Object cached)) return cached;
            string directory = Path.GetDirectoryName(Path.Combine(Root, key));
            string file = Directory.Exists(directory)
                ? Directory.GetFiles(directory).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(key))
                : null;
            if (file == null) return null;
            // A .shader file yields an empty Shader whose source is never read, whereas Unity's
            // shader asset holds the compiled shader.
            Object asset = Path.GetExtension(file) switch
            {
                ".shader" => new Shader(),
                ".inputactions" => InputActionAsset.FromJson(File.ReadAllText(file)),
                _ => FromJson(key, File.ReadAllText(file))
            };
            asset.name = Path.GetFileName(key);
            return Loaded[key] = asset;
        }

        private static Object FromJson(string key, string text)
        {
            using JsonDocument document = JsonDocument.Parse(text);
            JsonElement root = document.RootElement;
            if (root.TryGetProperty("prefab", out JsonElement prefab)) return BuildPrefab(prefab);
            // The asset is made by its constructor and gets no Awake or OnEnable, which Unity
            // sends to a ScriptableObject when it loads.
            var asset = (Object)Activator.CreateInstance(FindType(root.GetProperty("type").GetString()), true);
            if (root.TryGetProperty("fields", out JsonElement fields)) SetFields(asset, fields, null);
            return asset;
        }

        private static GameObject BuildPrefab(JsonElement json)
        {
            Engine.BuildingAssets++;
            try
            {
                var pending = new List<(object target, JsonElement fields)>();
                GameObject root = BuildObject(json, null, pending);
                foreach (var (target, fields) in pending) SetFields(target, fields, root);
                return root;
            }
            finally { Engine.BuildingAssets--; }
        }

        private static GameObject BuildObject(JsonElement json, Transform parent, List<(object, JsonElement)> pending)
        {
            var go = new GameObject(json.GetProperty("name").GetString());
            if (json.TryGetProperty("layer", out JsonElement layer)) go.layer = LayerMask.NameToLayer(layer.GetString());
            foreach (JsonElement component in Items(json, "components"))
            {
                Component added = go.AddComponentCore(FindType(component.GetProperty("type").GetString()));
                if (component.TryGetProperty("fields", out JsonElement fields)) pending.Add((added, fields));
            }
            if (parent != null) go.transform.SetParent(parent, false);
            if (json.TryGetProperty("position", out JsonElement position)) go.transform.localPosition = (Vector3)Convert(position, typeof(Vector3), null);
            foreach (JsonElement child in Items(json, "children")) BuildObject(child, go.transform, pending);
            if (json.TryGetProperty("active", out JsonElement active) && !active.GetBoolean()) go.SetActive(false);
            return go;
        }

        private static IEnumerable<JsonElement> Items(JsonElement json, string name) =>
            json.TryGetProperty(name, out JsonElement list) ? list.EnumerateArray() : Enumerable.Empty<JsonElement>();

        /// <summary>Sets serialized fields by name, as the editor's inspector would; an unknown name is a data error.</summary>
        public static void SetFields(object target, JsonElement fields, GameObject prefabRoot)
        {
            foreach (JsonProperty property in fields.EnumerateObject())
            {
                // An unknown field name throws InvalidDataException here, unlike Unity, which
                // ignores serialized data for fields a type no longer has.
                FieldInfo field = SerializedFields.Find(target.GetType(), property.Name)
                                  ?? throw new InvalidDataException($"{target.GetType().Name} has no serialized field '{property.Name}'.");
                field.SetValue(target, Convert(property.Value, field.FieldType, prefabRoot));
            }
        }

        public static object Convert(JsonElement json, Type type, GameObject prefabRoot)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return Enum.Parse(type, json.GetString());
            if (type.IsPrimitive) return System.Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type)) return Reference(json, type, prefabRoot);
            if (json.ValueKind == JsonValueKind.Array && type.Namespace == "UnityEngine" && type.IsValueType)
            {
                float[] n = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            }
            if (type.IsArray)
            {
                JsonElement[] items = json.EnumerateArray().ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType(), prefabRoot), i);
                return array;
            }
            object result = Activator.CreateInstance(type, true);
            if (json.ValueKind == JsonValueKind.String)
                return Activator.CreateInstance(type, json.GetString());
            else SetFields(result, json, prefabRoot);
            return result;
        }

        private static Object Reference(JsonElement json, Type type, GameObject prefabRoot)
        {
            if (json.TryGetProperty("asset", out JsonElement key))
            {
                Object asset = Load(key.GetString()) ?? throw new InvalidDataException($"No asset '{key.GetString()}'.");
                return asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : asset;
            }
            Transform target = prefabRoot.transform;
            string path = json.GetProperty("ref").GetString();
            foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                target = target.Children.FirstOrDefault(c => c.name == part) ?? throw new InvalidDataException($"No object at '{path}'.");
            return type == typeof(GameObject) ? target.gameObject : target.gameObject.GetComponent(type);
        }

        /// <summary>Finds a type by its full name in the program's assemblies.</summary>
        public static Type FindType(string fullName)
        {
            if (_types == null || !_types.ContainsKey(fullName))
                _types = AllTypes().GroupBy(t => t.FullName).ToDictionary(g => g.Key, g => g.First());
            return _types.TryGetValue(fullName, out Type type) ? type : throw new InvalidDataException($"Unknown type '{fullName}'.");
        }

        public static IEnumerable<Type> AllTypes()
        {
            foreach (AssemblyName name in Assembly.GetEntryAssembly()?.GetReferencedAssemblies() ?? Array.Empty<AssemblyName>())
                try { Assembly.Load(name); } catch (IOException) { }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            });
        }
    }
}
