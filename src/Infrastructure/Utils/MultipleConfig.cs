using System.Collections.Generic;
using Code.Infrastructure.Configs;
using UnityEngine;

namespace Code.Infrastructure.Utils
{
    /// <summary>
    /// Every config asset of a type (subtypes included) in the folder of its Config attribute.
    /// </summary>
    public class MultipleConfig<T> where T : ScriptableObject
    {
        public IReadOnlyList<T> Configs { get; }

        public MultipleConfig(IConfigLocator configLocator)
        {
            Configs = Resources.LoadAll<T>((string)configLocator.TryGetConfigAssetReference<T>().RuntimeKey);
        }
    }
}
