/*
 * A config asset holding the text prefab reference, the default layout and letter timing, the fall
 * effect values and the pool sizes that the animated text service reads.
 */
using Code.Infrastructure.Generators;
using Code.Infrastructure.Services;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Code.Game.OfficeGame.Text
{
    [CreateAssetMenu(fileName = "AnimatedTextSettings", menuName = "Configs/UI/AnimatedTextSettings")]
    [Config("Configs/UI/AnimatedTextSettings")]
    public class AnimatedTextSettings : ScriptableObject
    {
        /// <summary>
        /// Its root must have an AnimatedTextView, since the service reads that component from the
        /// loaded object.
        /// </summary>
        [Tooltip("Префаб с компонентами TMP_Text и AnimatedTextView")]
        public AssetReference TextPrefab;

        [Header("Default Layout")]
        public Vector2 DefaultRectSize = new(4f, 1.5f);

        [Header("Default Animation")]
        public float DefaultLetterDelay = 0.04f;
        public float FallDistance = 0.8f;
        public float MaxFallRotationAngle = 25f;

        [Header("Pool")]
        public int InitialPoolCapacity = 16;
        public int MaxPoolSize = 64;
    }
}
