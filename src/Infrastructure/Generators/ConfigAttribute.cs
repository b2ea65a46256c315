using System;

namespace Code.Infrastructure.Generators
{
    /// <summary>
    /// Where a config asset is found; for a type with several configs the path is the folder that holds them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigAttribute : Attribute
    {
        public string Path { get; }

        public ConfigAttribute(string path, bool multiple = false, bool preload = false)
        {
            Path = path;
        }
    }
}
