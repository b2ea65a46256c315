using Code.OfficeGame.BattleMode.Actions;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Timeline
{
    /// <summary>
    /// One fighter in one baked frame: its body state and its action slot.
    /// </summary>
    public struct EntityFrameSnapshot
    {
        public EntityId EntityId;
        public EntitySnapshot PhysicsAndVisuals;
        public EntityActionSlotSnapshot ActionSlot;
    }
}
