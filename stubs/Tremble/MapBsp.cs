// Stand-in for Tremble's compiled map: Assets/<key>.json lists the entities (string values; brush "mins"/"maxs" in Unity space).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace TinyGoose.Tremble
{
    public sealed class BspEntity
    {
        internal readonly Dictionary<string, string> Values = new();

        public bool TryGetValue(string key, out string value) => Values.TryGetValue(key, out value);

        /// <summary>The brush's box; only brush entities have one.</summary>
        public Bounds Bounds { get; internal set; }
    }

    public static class MapBspGetters
    {
        public static string GetClassname(BspEntity entity) => entity.TryGetValue("classname", out string name) ? name : null;
    }

    public sealed class MapBsp
    {
        public string Name { get; private set; }
        public List<BspEntity> Entities { get; } = new();

        /// <summary>Reads &lt;Assets&gt;/&lt;key&gt;.json.</summary>
        public static MapBsp Load(string key)
        {
            using JsonDocument document = JsonDocument.Parse(File.ReadAllText(Path.Combine(AssetDatabase.Root, key + ".json")));
            var map = new MapBsp { Name = key.Split('/', '\\').Last() };
            foreach (JsonElement json in document.RootElement.GetProperty("entities").EnumerateArray())
            {
                var entity = new BspEntity();
                foreach (JsonProperty property in json.EnumerateObject())
                    if (property.Name is not ("mins" or "maxs"))
                        entity.Values[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                if (json.TryGetProperty("mins", out JsonElement mins) && json.TryGetProperty("maxs", out JsonElement maxs))
                {
                    Vector3 min = ToVector(mins), max = ToVector(maxs);
                    entity.Bounds = new Bounds((min + max) * 0.5f, max - min);
                }
                map.Entities.Add(entity);
            }
            return map;
        }

        private static Vector3 ToVector(JsonElement json)
        {
            float[] n = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
            return new Vector3(n[0], n[1], n[2]);
        }
    }
}
