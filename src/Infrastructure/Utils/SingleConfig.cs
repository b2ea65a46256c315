using Code.Infrastructure.Configs;
using UnityEngine;

namespace Code.Infrastructure.Utils
{
    /// <summary>
    /// The one config asset of a type, loaded when this is built.
    /// </summary>
    public class SingleConfig<T> where T : ScriptableObject
    {
        public T Config { get; }

        public SingleConfig(IConfigLocator configLocator)
        {
            Config = Resources.Load<T>((string)configLocator.TryGetConfigAssetReference<T>().RuntimeKey);
        }
    }
}
