/*
 * Per-run state of a move: the walked corner list, the progress index, rotate-only and started
 * flags, and a frame counter. Snapshots deep-copy the corner array but share the NavMeshPath
 * reference.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class MovementBattleActionData : BattleActionData
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public NavMeshPath Path;
        public Vector3[] Corners;
        /// <summary>
        /// Index of the corner being walked to; equal to Corners.Length once all are reached.
        /// </summary>
        public int CurrentCornerIndex;
        public bool WasStarted = false;
        public bool IsRotateOnly; // цель рядом с нами – стоим и крутимся
        /// <summary>
        /// Incremented only by the move's Tick and compared to TotalFrames for the timeout.
        /// </summary>
        public int CurrentFrame;

        public override BattleActionData GetSnapshot()
        {
            Vector3[] cornersCopy = null;
            if (Corners != null)
            {
                cornersCopy = new Vector3[Corners.Length];
                System.Array.Copy(Corners, cornersCopy, Corners.Length);
            }
            return new MovementBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                Position = Position,
                Rotation = Rotation,
                Path = Path,
                Corners = cornersCopy,
                WasStarted = WasStarted,
                CurrentCornerIndex = CurrentCornerIndex,
                IsRotateOnly = IsRotateOnly,
                CurrentFrame = CurrentFrame
            };
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            if (snapshot is not MovementBattleActionData data) return;
            TotalFrames = snapshot.TotalFrames;
            Finished = snapshot.Finished;
            CurrentFrame = data.CurrentFrame;
            Position = data.Position;
            Rotation = data.Rotation;
            Path = data.Path;
            CurrentCornerIndex = data.CurrentCornerIndex;
            WasStarted = data.WasStarted;
            IsRotateOnly = data.IsRotateOnly;
            if (data.Corners != null)
            {
                // Reuses the existing array when the lengths match and allocates a new one
                // otherwise.
                if (Corners == null || Corners.Length != data.Corners.Length)
                    Corners = new Vector3[data.Corners.Length];
                // Copies values, so later edits to the snapshot do not reach this data.
                System.Array.Copy(data.Corners, Corners, data.Corners.Length);
            }
            else
            {
                Corners = null;
            }
        }
    }
}
