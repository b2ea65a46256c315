using UnityEngine.AddressableAssets;

namespace Code.Infrastructure.Configs
{
    public interface IConfigLocator
    {
        /// <summary>
        /// The reference to a config asset by the path of its Config attribute; null for a type without one.
        /// </summary>
        AssetReference TryGetConfigAssetReference<T>();
    }
}
