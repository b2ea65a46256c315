/*
 * Plays a stagger reaction for a configured number of frames, optionally pushing the entity back.
 * The constructor looks up the config whose action type is Stugger; MountAndGetFrames copies its
 * frame counts into StuggerActionData. Tick starts the animation on the first frame, moves the
 * entity along the knockback direction while distance remains, and on the last frame resets the
 * animator to the entry state. Finish stops and freezes the movement controller.
 */
using System.Linq;
using UnityEngine;
using Code.Game.Entities;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Deciders;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionStugger : BattleAction
    {
        private const float FixedDelta = 1f / 60f;
        private BattleActionParameters _actionParameters;
        /// <summary>
        /// Both hashes are recomputed on each access.
        /// </summary>
        private int EntryStateHash => Animator.StringToHash("WalkBlend");
        private int StuggerStateHash => Animator.StringToHash("Stugger");

        public BattleActionStugger(MultipleConfig<BattleActionParameters> actionData)
        {
            // Null if no config has this action type; SingleOrDefault throws if more than one
            // does.
            _actionParameters = actionData.Configs.SingleOrDefault(x => x.ActionType == ActionType);
        }

        public override BattleActionType ActionType => BattleActionType.Stugger;
        public override DeciderType DeciderType => DeciderType.AsIs;

        public override BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result)
        {
            // Knockback fields start at zero, so no push happens unless they are set on the data
            // before Tick.
            return new StuggerActionData
            {
                TotalFrames = _actionParameters.TotalFrames,
                TransitionFrames = _actionParameters.TransitionFrames,
                Finished = false,
            };
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result)
        {
            entity.KinematicCharacterMotor.BaseVelocity = Vector3.zero;
            entity.MovementController.Freeze = true;
        }

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            if (battleActionData is not StuggerActionData data)
            {
                Debug.Log($"WrongData {battleActionData.GetType()}");
                battleActionData.Finished = true;
                return;
            }

            if (data.CurrentFrame == 0)
            {
                // Non-positive counts fall back to the config values.
                if (data.TotalFrames <= 0) data.TotalFrames = _actionParameters.TotalFrames;
                if (data.TransitionFrames <= 0) data.TransitionFrames = _actionParameters.TransitionFrames;
                // Example: 6 transition frames give a 0.1 second cross-fade.
                var transitionTime = data.TransitionFrames * FixedDelta;
                entity.SyncRootMotionToMotor(preserveVelocity: true);
                entity.animator.applyRootMotion = false;
                entity.animator.CrossFadeInFixedTime(StuggerStateHash, transitionTime);
            }

            // Apply knockback movement
            if (data.KnockbackDistance > 0 && data.KnockbackSpeed > 0 && data.KnockbackDirection.sqrMagnitude > 0.0001f)
            {
                // Never moves farther than the distance left, so the push stops exactly at its
                // total.
                var moveDistanceThisFrame = Mathf.Min(data.KnockbackSpeed * tickDelta, data.KnockbackDistance);
                
                // Face away from knockback direction
                var knockbackRotation = Quaternion.LookRotation(-data.KnockbackDirection, Vector3.up);
                // The step is never more than the remaining distance, so t is at most 1 and
                // reaches 1 on the final step, fully facing away. Example: 0.25 moved of 1 left
                // turns a quarter of the way.
                var rotationT = moveDistanceThisFrame / data.KnockbackDistance; // Normalize progress
                var newRotation = Quaternion.Slerp(
                    entity.KinematicCharacterMotor.TransientRotation,
                    knockbackRotation,
                    rotationT
                );
                entity.KinematicCharacterMotor.SetRotation(newRotation, true);
                
                // Update remaining knockback distance
                data.KnockbackDistance -= moveDistanceThisFrame;
                
                // Apply movement in knockback direction
                var knockbackMovement = data.KnockbackDirection * moveDistanceThisFrame;
                entity.KinematicCharacterMotor.MoveCharacter(entity.KinematicCharacterMotor.TransientPosition + knockbackMovement);
            }

            data.CurrentFrame++;
            // Finishes after TotalFrames ticks even if knockback distance remains.
            if (data.CurrentFrame >= data.TotalFrames)
            {
                entity.SyncRootMotionToMotor(preserveVelocity: true);
                // Cancel any residual root motion so the next action doesn't
                // double-advance the animator position.
                entity.animator.Play(EntryStateHash, 0, 0f);
                // Evaluates the animator now so the Play takes effect this frame.
                entity.animator.Update(0f);
                battleActionData.Finished = true;
            }
        }
    }
}
