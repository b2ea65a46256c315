// Stand-in for UnityEngine.Shader: a shader is known by the name its source declares; property ids are name hashes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Regex Declaration = new(@"^\s*Shader\s+""([^""]*)""", RegexOptions.Multiline);
        private static readonly Dictionary<string, Shader> Found = new();
        private static Dictionary<string, string> _keysByName;

        internal Shader() { }

        public static int PropertyToID(string name) => Animator.StringToHash(name);

        /// <summary>Looks through the *.shader files under Assets for the first one declaring the name; the file is
        /// loaded as an asset, so Find and a reference by key give the same shader.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (Found.TryGetValue(name, out Shader cached)) return cached;
            _keysByName ??= IndexShaderFiles();
            return Found[name] = _keysByName.TryGetValue(name, out string key) ? AssetDatabase.Load(key) as Shader : null;
        }

        private static Dictionary<string, string> IndexShaderFiles()
        {
            var keys = new Dictionary<string, string>();
            if (!Directory.Exists(AssetDatabase.Root)) return keys;
            var files = Directory.GetFiles(AssetDatabase.Root, "*.shader", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Match match = Declaration.Match(File.ReadAllText(file));
                string key = Path.ChangeExtension(Path.GetRelativePath(AssetDatabase.Root, file), null).Replace('\\', '/');
                if (match.Success) keys.TryAdd(match.Groups[1].Value, key);
            }
            return keys;
        }
    }
}
