/*
 * Builds an addressable reference from the Path of the type's Config attribute; a type without the
 * attribute gives null.
 */
using System.Reflection;
using Code.Infrastructure.Generators;
using UnityEngine.AddressableAssets;

namespace Code.Infrastructure.Configs
{
    public class ConfigLocator : IConfigLocator
    {
        public AssetReference TryGetConfigAssetReference<T>()
        {
            var config = typeof(T).GetCustomAttribute<ConfigAttribute>();
            return config == null ? null : new AssetReference(config.Path);
        }
    }
}
