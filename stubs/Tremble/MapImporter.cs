// Stand-in for Tremble's map import: builds a map's GameObjects from its entities, run by the host while it builds a scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TinyGoose.Tremble
{
    public static class MapImporter
    {
        private enum Kind { Brush, Point, Prefab }

        public static GameObject Import(MapBsp map)
        {
            Type[] types = AssetDatabase.AllTypes().Where(t => t.IsClass && !t.IsAbstract).OrderBy(t => t.FullName, StringComparer.Ordinal).ToArray();
            var entityTypes = new Dictionary<string, (Type type, Kind kind, BrushType brush)>();
            foreach (Type t in types)
            {
                if (t.GetCustomAttribute<BrushEntityAttribute>() is { } brush) entityTypes.TryAdd("func_" + (brush.Name ?? t.Name), (t, Kind.Brush, brush.Type));
                else if (t.IsDefined(typeof(PointEntityAttribute))) entityTypes.TryAdd(t.Name, (t, Kind.Point, default));
                else if (t.IsDefined(typeof(PrefabEntityAttribute))) entityTypes.TryAdd(t.Name, (t, Kind.Prefab, default));
            }
            MapProcessorBase[] processors = types.Where(t => t.IsSubclassOf(typeof(MapProcessorBase)))
                .Select(t => (MapProcessorBase)Activator.CreateInstance(t, true)).ToArray();

            var root = new GameObject(map.Name);
            BspEntity worldspawnEntity = map.Entities.FirstOrDefault(e => MapBspGetters.GetClassname(e) == "worldspawn")
                                         ?? throw new InvalidDataException($"Map '{map.Name}' has no worldspawn entity.");
            Type worldspawnType = types.FirstOrDefault(t => t.IsSubclassOf(typeof(Worldspawn))) ?? typeof(Worldspawn);
            Configure(root.AddComponent(worldspawnType), map, worldspawnEntity);
            foreach (MapProcessorBase processor in processors) processor.ProcessWorldSpawnProperties(map, worldspawnEntity, root);

            foreach (BspEntity entity in map.Entities)
            {
                string className = MapBspGetters.GetClassname(entity);
                if (entity == worldspawnEntity) continue;
                if (className == null || !entityTypes.TryGetValue(className, out var entry))
                {
                    Debug.LogWarning($"Map '{map.Name}': no entity class for classname '{className}'; skipped.");
                    continue;
                }
                switch (entry.kind)
                {
                    case Kind.Brush:
                    {
                        var go = new GameObject(className);
                        go.transform.SetParent(root.transform, false);
                        go.transform.localPosition = entity.Bounds.center;
                        var box = go.AddComponent<BoxCollider>();
                        box.size = entity.Bounds.size;
                        box.isTrigger = entry.brush == BrushType.Trigger;
                        // The MeshFilter gets no mesh and the renderer no material, so the brush
                        // shows nothing; Tremble instead builds the brush's own geometry into its
                        // mesh.
                        if (entry.brush != BrushType.Invisible)
                        {
                            go.AddComponent<MeshFilter>();
                            go.AddComponent<MeshRenderer>();
                        }
                        Configure(go.AddComponent(entry.type), map, entity);
                        foreach (MapProcessorBase processor in processors) processor.ProcessBrushEntity(map, entity, go);
                        break;
                    }
                    case Kind.Point:
                    {
                        var go = new GameObject(className);
                        go.transform.SetParent(root.transform, false);
                        Place(go, entity);
                        Configure(go.AddComponent(entry.type), map, entity);
                        break;
                    }
                    case Kind.Prefab:
                    {
                        GameObject go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Map/" + className), root.transform);
                        Place(go, entity);
                        Configure(go.GetComponent(entry.type), map, entity);
                        break;
                    }
                }
            }
            return root;
        }

        /// <summary>Point and prefab entities: "origin" as "x y z", turned "angle" degrees about Y.</summary>
        private static void Place(GameObject go, BspEntity entity)
        {
            if (entity.TryGetValue("origin", out string origin)) go.transform.localPosition = ParseVector(origin);
            if (entity.TryGetValue("angle", out string angle)) go.transform.localRotation = Quaternion.Euler(0f, ParseFloat(angle), 0f);
        }

        /// <summary>Sets serialized fields named by the entity's keys, then tells the component it was imported.</summary>
        private static void Configure(Component component, MapBsp map, BspEntity entity)
        {
            foreach (KeyValuePair<string, string> pair in entity.Values)
            {
                if (pair.Key is "classname" or "origin" or "angle") continue;
                FieldInfo field = SerializedFields.Find(component.GetType(), pair.Key);
                field?.SetValue(component, Parse(pair.Value, field.FieldType));
            }
            if (component is IOnImportFromMapEntity imported) imported.OnImportFromMapEntity(map, entity);
        }

        private static object Parse(string text, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text.Trim());
            return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
        }

        private static float ParseFloat(string text) => float.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        private static Vector3 ParseVector(string text)
        {
            float[] n = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(ParseFloat).ToArray();
            return new Vector3(n[0], n[1], n[2]);
        }
    }
}
