/*
 * Per-run state of a stagger: the frame counters and knockback parameters. Snapshot and restore
 * copy every field by value, so the remaining knockback distance resumes where the snapshot was
 * taken.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class StuggerActionData : BattleActionData
    {
        public int CurrentFrame;
        public int TransitionFrames;
        /// <summary>
        /// Multiplied by each step's distance, so its length scales the actual push; near-zero
        /// length disables knockback.
        /// </summary>
        public Vector3 KnockbackDirection;
        public float KnockbackSpeed;
        /// <summary>
        /// Remaining push distance, reduced every tick until it reaches zero.
        /// </summary>
        public float KnockbackDistance;
        
        public override BattleActionData GetSnapshot()
        {
            return new StuggerActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                CurrentFrame = CurrentFrame,
                TransitionFrames = TransitionFrames,
                KnockbackDirection = KnockbackDirection,
                KnockbackSpeed = KnockbackSpeed,
                KnockbackDistance = KnockbackDistance,
            };
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            if (snapshot is not StuggerActionData data) return;
            TotalFrames = data.TotalFrames;
            Finished = data.Finished;
            CurrentFrame = data.CurrentFrame;
            TransitionFrames = data.TransitionFrames;
            KnockbackDirection = data.KnockbackDirection;
            KnockbackSpeed = data.KnockbackSpeed;
            KnockbackDistance = data.KnockbackDistance;
        }
    }
}
