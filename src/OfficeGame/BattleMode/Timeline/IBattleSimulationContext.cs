using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.HitBoxes;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Timeline
{
    /// <summary>
    /// What a running action may ask of the simulation while a frame is baked.
    /// </summary>
    public interface IBattleSimulationContext
    {
        /// <summary>
        /// Returns -1 for an entity that is not bound.
        /// </summary>
        int GetSlotIndex(EntityId entityId);

        void SubmitAttack(EntityId attackerId, EntityId defenderId, HitBoxPartType hitPart, Vector3 hitWorldPosition,
            EntityAttackedData attackedData);

        void RecordHitboxVisual(BoxCollider box, Color color);
    }
}
