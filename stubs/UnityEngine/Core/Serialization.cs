// Stand-in for Unity's serializer: which fields are serialized, and the deep copy that Instantiate makes of them.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> Cache = new();

        /// <summary>Public fields and [SerializeField] ones, not static, readonly or [NonSerialized], of a type the
        /// serializer can hold; as in the engine, no dictionary.</summary>
        public static FieldInfo[] Of(Type type) => Cache.GetOrAdd(type, t =>
        {
            var fields = new List<FieldInfo>();
            for (Type current = t; current != null && current != typeof(object); current = current.BaseType)
                fields.AddRange(current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                                && IsSerializable(f.FieldType)));
            return fields.ToArray();
        });

        public static FieldInfo Find(Type type, string name) => Of(type).FirstOrDefault(f => f.Name == name);

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType)
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
            if (type.IsValueType && type.Namespace == "UnityEngine") return true;
            return !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>Copies a hierarchy: every GameObject and component first, then their serialized fields, so a
        /// reference into the copied hierarchy points at its copy. The copy belongs to no scene yet.</summary>
        public static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            Engine.BuildingAssets++;
            try
            {
                GameObject copy = CreateShell(source, null, map);
                foreach (KeyValuePair<object, object> pair in map.ToArray())
                    if (pair.Key is Component original)
                        foreach (FieldInfo field in Of(original.GetType()))
                            field.SetValue(pair.Value, CopyValue(field.GetValue(original), map));
                return copy;
            }
            finally { Engine.BuildingAssets--; }
        }

        private static GameObject CreateShell(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer };
            if (source.transform is RectTransform) copy.AddComponentCore(typeof(RectTransform));
            if (parent != null) copy.transform.SetParent(parent, false);
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.Components.Skip(1))
                map[component] = copy.AddComponentCore(component.GetType());
            foreach (Transform child in source.transform.Children) CreateShell(child.gameObject, copy.transform, map);
            return copy;
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy, whereas Unity's serializer yields an empty
                // array or list, or a new instance of a serializable class, for such a field.
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out object mapped) ? mapped : obj;
                case string: return value;
                case Array array:
                {
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                }
                case IList list:
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
                }
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Namespace == "UnityEngine")) return value;
            object result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (FieldInfo field in Of(type)) field.SetValue(result, CopyValue(field.GetValue(value), map));
            return result;
        }
    }
}
