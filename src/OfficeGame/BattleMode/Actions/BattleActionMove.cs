/*
 * Walks an entity to a decided position along a NavMesh route, then turns it to the decided
 * rotation. MountAndGetFrames picks rotate-only, a straight line, or NavMesh path corners, and
 * estimates a frame budget at 60 frames per second. Tick feeds move and look inputs toward the
 * current corner to the movement controller. PostPhysicsTick re-checks the position after motion
 * and finishes at the goal or once the budget is overrun. Corner progress lives in
 * MovementBattleActionData and is advanced by both ticks through AdvanceCorners.
 */
using System.Linq;
using Code.Game.Entities;
using Code.Game.Gameplay.Player;
using UnityEngine;
using UnityEngine.AI;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionMove : BattleAction
    {
        /// <summary>
        /// Horizontal distance under which the entity only rotates; also subtracted from the path
        /// length in the frame estimate.
        /// </summary>
        private const float StoppingDistance = 0.15f;
        /// <summary>
        /// Used as an angle in degrees for the rotate-only checks and as a distance for facing the
        /// final rotation near the last corner.
        /// </summary>
        private const float RotateDistance = 1f;
        private const float NavMeshSampleRadius = 1.5f;
        /// <summary>
        /// At FixedDelta this is 12 degrees per frame.
        /// </summary>
        private const float TurnSpeedDegPerSec = 720f;
        /// <summary>
        /// Extra frames allowed past TotalFrames before PostPhysicsTick force-finishes a move.
        /// </summary>
        private const int StuckExtraFrames = 90;
        /// <summary>
        /// Frame estimates assume 60 frames per second, regardless of the tickDelta passed to Tick.
        /// </summary>
        private const float FixedDelta = 1f / 60f;

        public override BattleActionType ActionType => BattleActionType.Move;
        public override Deciders.DeciderType DeciderType => Deciders.DeciderType.Position;

        public override BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result)
        {
            var data = new MovementBattleActionData();
            // Throws InvalidCastException if the decider produced a different result type.
            var posResult = (PositionBattleActionDeciderResult)result;

            var startPos = entity.KinematicCharacterMotor.TransientPosition;
            var targetPos = posResult.Position;

            var toTargetFlat = targetPos - startPos;
            // Height is ignored, so only horizontal distance decides rotate-only.
            toTargetFlat.y = 0f;

            // Already at target — just rotate in place. Estimate rotation
            // duration from the remaining angle.
            if (toTargetFlat.magnitude <= StoppingDistance)
            {
                data.IsRotateOnly = true;
                data.Corners = null;
                var angDiff = Quaternion.Angle(entity.KinematicCharacterMotor.TransientRotation, posResult.Rotation);
                // Under one degree there is nothing to turn, so the data is returned already
                // finished with zero frames.
                if (angDiff < RotateDistance)
                {
                    data.TotalFrames = 0;
                    data.Finished = true;
                }
                else
                {
                    var rotRate = TurnSpeedDegPerSec * FixedDelta;
                    // Example: 90 degrees at 12 degrees per frame gives 7.5, rounded up to 8
                    // frames; at least 2 frames are always used.
                    data.TotalFrames = Mathf.Max(2, Mathf.CeilToInt(angDiff / rotRate));
                }
                return data;
            }

            // Compute path (start, target) on the NavMesh
            var hasStart = NavMesh.SamplePosition(startPos, out var startHit, NavMeshSampleRadius, NavMesh.AllAreas);
            // Both ends are snapped to the NavMesh within 1.5 units; failing either one ends the
            // move.
            var hasEnd = NavMesh.SamplePosition(targetPos, out var endHit, NavMeshSampleRadius, NavMesh.AllAreas);

            if (!hasStart || !hasEnd)
            {
                // Off-mesh either side — finish immediately.
                data.TotalFrames = 0;
                data.Finished = true;
                return data;
            }

            var from = startHit.position;
            var to = endHit.position;

            // Straight shot if no obstacle on it
            if (!NavMesh.Raycast(from, to, out _, NavMesh.AllAreas))
            {
                // The straight line keeps the true body position as its start but uses the snapped
                // target; index 1 skips the start corner.
                data.Corners = new[] { startPos, to };
                data.CurrentCornerIndex = 1;
                data.TotalFrames = CalculatePathFrames(data.Corners, entity.MovementController);
            }
            else
            {
                var path = new NavMeshPath();
                if (NavMesh.CalculatePath(from, to, NavMesh.AllAreas, path) &&
                    path.status == NavMeshPathStatus.PathComplete &&
                    path.corners.Length > 1)
                {
                    // Replace the path start with our actual body position so
                    // the first corner the AI follows is the next waypoint,
                    // not an orthogonal jump to the path's snapped start.
                    var corners = path.corners;
                    corners[0] = startPos;
                    // The final corner is forced to the snapped target point.
                    corners[corners.Length - 1] = to;
                    data.Corners = corners;
                    data.CurrentCornerIndex = 1;
                    data.TotalFrames = CalculatePathFrames(data.Corners, entity.MovementController);
                }
                else
                {
                    // Couldn't build a path — finish immediately.
                    data.TotalFrames = 0;
                    data.Finished = true;
                }
            }
            return data;
        }

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            // Mismatched data or result types end the action at once.
            if (battleActionData is not MovementBattleActionData data ||
                battleActionDecisionResult is not PositionBattleActionDeciderResult posResult)
            {
                battleActionData.Finished = true;
                return;
            }

            var motor = entity.MovementController;
            // Finish freezes the controller, so each Tick unfreezes it before giving inputs.
            motor.Freeze = false;
            data.CurrentFrame++;

            if (data.IsRotateOnly)
            {
                var angDiff = Quaternion.Angle(motor.Motor.TransientRotation, posResult.Rotation);
                // Spreads the remaining angle evenly over the remaining frames: with 8 total
                // frames, the first tick turns one eighth of the gap. The minimum of 1 keeps the
                // divisor positive after the estimate is exceeded.
                var remainingFrames = Mathf.Max(1, data.TotalFrames - data.CurrentFrame + 1);
                var rotPerFrame = angDiff / remainingFrames;
                var nextRot = Quaternion.RotateTowards(motor.Motor.TransientRotation, posResult.Rotation, rotPerFrame);
                entity.KinematicCharacterMotor.SetRotation(nextRot, true);
                StopMovementInputs(motor);
                // Only finish when the progress-based estimate is reached OR the
                // angle is already tiny.
                if (data.CurrentFrame >= data.TotalFrames || angDiff <= RotateDistance * 0.5f)
                {
                    // Snaps exactly to the decided rotation so no small residual angle remains.
                    entity.KinematicCharacterMotor.SetRotation(posResult.Rotation, true);
                    battleActionData.Finished = true;
                }
                return;
            }

            // No usable corners, or all of them already reached: finish facing the decided
            // rotation.
            if (data.Corners == null || data.CurrentCornerIndex >= data.Corners.Length)
            {
                entity.KinematicCharacterMotor.SetRotation(posResult.Rotation, true);
                StopMovementInputs(motor);
                battleActionData.Finished = true;
                return;
            }

            // Switch to the move state on first Tick only.
            if (!data.WasStarted)
            {
                data.WasStarted = true;
                entity.animator.applyRootMotion = false;
                // Cross-fades over one sixth of a second, about 10 frames at 60 per second.
                entity.animator.CrossFadeInFixedTime(MoveStateHash, 0.166666667f);
            }

            var pos = entity.KinematicCharacterMotor.TransientPosition;
            // Corners within 0.15 units are skipped, which can exhaust the list, hence the check
            // that follows.
            AdvanceCorners(data, pos);

            if (data.CurrentCornerIndex >= data.Corners.Length)
            {
                entity.KinematicCharacterMotor.SetRotation(posResult.Rotation, true);
                StopMovementInputs(motor);
                battleActionData.Finished = true;
                return;
            }

            var targetCorner = data.Corners[data.CurrentCornerIndex];
            var toGoal = targetCorner - pos;
            toGoal.y = 0f;
            var dist = toGoal.magnitude;
            var dir = dist > 0.0001f ? toGoal / dist : Vector3.zero;

            var isLastCorner = data.CurrentCornerIndex == data.Corners.Length - 1;
            // Within one unit of the last corner the entity faces the decided rotation instead of
            // its walking direction.
            var inFinalComfort = isLastCorner && dist < RotateDistance;

            float moveMag;

            // Speed scales down only on the last corner when it is closer than one step; otherwise 1.
            var maxStep = motor.MaxStableMoveSpeed * tickDelta;
            // Example: speed 6 and tickDelta 0.05 give a max step of 0.3; a last corner 0.2 away
            // gives a magnitude of about 0.67. Corners closer than 0.15 are already skipped.
            moveMag = isLastCorner && dist < maxStep && maxStep > 0f ? dist / maxStep : 1f;

            // Face the final rotation when close to the goal, otherwise the walking direction.
            var lookToward = inFinalComfort
                ? posResult.Rotation
                : dir.sqrMagnitude > 0.0001f
                    ? Quaternion.LookRotation(dir, motor.Motor.CharacterUp)
                    : motor.Motor.TransientRotation;
            var inputs = new AICharacterInputs
            {
                MoveVector = dir * moveMag,
                Look = lookToward,
            };
            motor.SetInputs(ref inputs);
        }

        // Extra frames beyond the estimated total. If passed we consider
        // the action stuck and finish.
        public override void PostPhysicsTick(EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            // Rotate-only and corner-less moves finish in Tick, so only path walking is checked
            // here.
            if (battleActionData.Finished ||
                battleActionData is not MovementBattleActionData data ||
                battleActionDecisionResult is not PositionBattleActionDeciderResult posResult ||
                data.IsRotateOnly ||
                data.Corners == null)
            {
                return;
            }

            var pos = entity.KinematicCharacterMotor.TransientPosition;
            AdvanceCorners(data, pos);

            // The horizontal offset to the last corner, checked even if intermediate corners
            // remain.
            var finalGoal = data.Corners[^1] - pos;
            finalGoal.y = 0f;

            // Finished when we've walked all corners or are within
            // ~15 cm of the final target.
            var atEnd = data.CurrentCornerIndex >= data.Corners.Length ||
                        finalGoal.sqrMagnitude <= 0.15f * 0.15f;

            // Safety net: if we're still running well past our estimate,
            // the agent got stuck — force-finish it so AI can re-plan
            // instead of permanently stalling.
            var timeout = data.CurrentFrame > data.TotalFrames + StuckExtraFrames;

            if (atEnd || timeout)
            {
                                entity.KinematicCharacterMotor.SetRotation(posResult.Rotation, true);
                StopMovementInputs(entity.MovementController);
                battleActionData.Finished = true;
            }
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData,
            BattleActionDecisionResult result)
        {
            // Clears velocity and inputs and freezes the controller; the next move's Tick
            // unfreezes it.
            entity.KinematicCharacterMotor.BaseVelocity = Vector3.zero;
            entity.MovementController.Freeze = true;
            entity.MovementController.InternalVelocityAdd = Vector3.zero;
            entity.MovementController.MoveInputVector = Vector3.zero;
        }

        /// <summary>
        /// Skips corners that are already reached.
        /// </summary>
        private static void AdvanceCorners(MovementBattleActionData data, Vector3 pos)
        {
            // Can leave the index equal to Corners.Length; callers treat that as the end of the
            // path.
            while (data.CurrentCornerIndex < data.Corners.Length)
            {
                var d = data.Corners[data.CurrentCornerIndex] - pos;
                d.y = 0f;
                if (d.sqrMagnitude <= 0.15f * 0.15f)
                    data.CurrentCornerIndex++;
                else
                    break;
            }
        }

        private static void StopMovementInputs(MovementController movementController)
        {
            // Looking along the current rotation keeps the controller from turning while it stands
            // still.
            var inputs = new AICharacterInputs
            {
                MoveVector = Vector3.zero,
                Look = movementController.Motor.TransientRotation,
            };
            movementController.SetInputs(ref inputs);
            movementController.Motor.BaseVelocity = Vector3.zero;
        }

        private static int CalculatePathFrames(Vector3[] corners, MovementController movementController)
        {
            // Fewer than two corners means no segment to walk, so the estimate is zero frames.
            if (corners == null || corners.Length < 2) return 0;

            var totalLen = 0f;
            for (var i = 1; i < corners.Length; i++)
            {
                var seg = corners[i] - corners[i - 1];
                seg.y = 0f;
                totalLen += seg.magnitude;
            }

            // Example: corners (0,0,0) and (3,0,4) give 5 units, minus 0.15 is 4.85; at speed 6
            // that is 0.1 per frame, so 49 frames.
            var effectiveLen = Mathf.Max(0f, totalLen - StoppingDistance);
            var speedPerFrame = movementController.MaxStableMoveSpeed * FixedDelta;
            // A near-zero speed returns zero instead of dividing by it.
            if (speedPerFrame <= 0.0001f) return 0;
            return Mathf.Max(1, Mathf.CeilToInt(effectiveLen / speedPerFrame));
        }

        /// <summary>
        /// Hashed once for all instances.
        /// </summary>
        private static readonly int MoveStateHash = Animator.StringToHash("WalkBlend");
    }
}
