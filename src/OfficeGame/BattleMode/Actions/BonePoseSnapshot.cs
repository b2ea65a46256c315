/*
 * Copies the local positions and rotations of an array of bone transforms and writes them back by
 * index. The array passed to ApplyTo must list the same bones in the same order as the one
 * captured. A null or empty array gives a default snapshot with null arrays, which ApplyTo
 * ignores.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public struct BonePoseSnapshot
    {
        public Vector3[] LocalPositions;
        public Quaternion[] LocalRotations;

        public static BonePoseSnapshot Capture(Transform[] bones)
        {
            if (bones == null || bones.Length == 0)
                return default;

            var count = bones.Length;
            var localPositions = new Vector3[count];
            var localRotations = new Quaternion[count];

            for (var i = 0; i < count; i++)
            {
                localPositions[i] = bones[i].localPosition;
                localRotations[i] = bones[i].localRotation;
            }

            return new BonePoseSnapshot
            {
                LocalPositions = localPositions,
                LocalRotations = localRotations
            };
        }
        
        public readonly void ApplyTo(Transform[] bones)
        {
            if (bones == null || LocalPositions == null) return;

            // If the lengths differ, only the shared leading bones are written; every listed bone
            // must be non-null.
            var count = Mathf.Min(bones.Length, LocalPositions.Length);
            for (var i = 0; i < count; i++)
            {
                bones[i].localPosition = LocalPositions[i];
                bones[i].localRotation = LocalRotations[i];
            }
        }
    }
}
