/*
 * Per-run state of an attack: frame counters, the rotation captured at the start, and the set of
 * entities already hit. Snapshot and restore copy every field and rebuild the hit set, so live
 * data and snapshots never share one HashSet.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class AttackBattleActionData : BattleActionData
    {
        public int CurrentFrame;
        public int TransitionFrames;
        public Quaternion StartRotation;
        /// <summary>
        /// A set, so an entity added twice is stored once.
        /// </summary>
        public HashSet<EntityId> HitEntities = new HashSet<EntityId>();
        public override BattleActionData GetSnapshot()
        {
            return new AttackBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                CurrentFrame = CurrentFrame,
                TransitionFrames = TransitionFrames,
                StartRotation = StartRotation,
                HitEntities = new HashSet<EntityId>(HitEntities)
            };
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            // A snapshot of another subtype is ignored and the current state is left unchanged.
            if (snapshot is not AttackBattleActionData data) return;
            TotalFrames = data.TotalFrames;
            Finished = data.Finished;
            CurrentFrame = data.CurrentFrame;
            TransitionFrames = data.TransitionFrames;
            StartRotation = data.StartRotation;
            HitEntities = new HashSet<EntityId>(data.HitEntities);
        }
    }
}
