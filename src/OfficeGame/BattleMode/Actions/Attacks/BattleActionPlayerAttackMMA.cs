/*
 * Runs a melee attack as a frame-driven battle action. Tick starts root-motion animation on frame
 * zero and turns the entity toward the decided facing over the transition frames. PostPhysicsTick
 * checks hit boxes inside the configured frame window and ends the action once the frame count is
 * reached. Each defender hit during one attack receives a forced stagger action, knockback and
 * damage through SimContext, and HitEntities keeps the same defender from being hit twice.
 */
using System.Linq;
using Code.Game.Entities;
using Code.Infrastructure.Utils;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.HitBoxes;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.Attacks
{
    public class BattleActionPlayerAttackMMA : BattleAction
    {
        private readonly AttackActionConfig _attackData;
        /// <summary>
        /// State played when the attack ends, so the entity leaves the attack animation straight
        /// away.
        /// </summary>
        private static readonly int EntryStateHash = Animator.StringToHash("WalkBlend");

        public BattleActionPlayerAttackMMA(MultipleConfig<BattleActionParameters> attackData)
        {
            // Takes the single config whose type is PlayerAttackMMA; SingleOrDefault throws if
            // more than one config matches.
            _attackData = (AttackActionConfig)attackData.Configs.SingleOrDefault(x => x.ActionType == ActionType);
        }

        public override BattleActionType ActionType => BattleActionType.PlayerAttackMMA;
        public override DeciderType DeciderType => DeciderType.Rotation;

        public override BattleActionData MountAndGetFrames(EntityProperties entity,
            BattleActionDecisionResult result)
        {
            return new AttackBattleActionData
            {
                TotalFrames = _attackData.TotalFrames,
                TransitionFrames = _attackData.TransitionFrames,
                StartRotation = entity.KinematicCharacterMotor.TransientRotation
            };
        }

        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            var actionData = battleActionData as AttackBattleActionData;
            if (actionData == null || battleActionDecisionResult is not RotationBattleActionDeciderResult result)
            {
                battleActionData.Finished = true;
                return;
            }
            
            // Frame zero re-reads the config and clears the hit set, so reusing the data object
            // starts a fresh attack.
            if (actionData.CurrentFrame == 0)
            {
                actionData.TransitionFrames = _attackData.TransitionFrames;
                actionData.TotalFrames = _attackData.TotalFrames;
                actionData.StartRotation = entity.KinematicCharacterMotor.TransientRotation;
                actionData.HitEntities.Clear();
                
                // синкаем рут мотион и синхроним блендинг анимаций
                entity.SyncRootMotionToMotor(true);
                Animator a = entity.animator;
                a.applyRootMotion = true;
                // Frames count as 1/60 s each, so 12 transition frames give a 0.2 s cross-fade.
                a.CrossFadeInFixedTime(
                    stateHashName: _attackData.StateHash,
                    fixedTransitionDuration: actionData.TransitionFrames * (1f / 60f));
            }
            // делаем поворот
            else if (actionData.CurrentFrame <= actionData.TransitionFrames && actionData.TransitionFrames > 0 )
            {
                // таймер поворота анимации атаки синхронизируем с анимацией атаки (Interpolation)
                float t = (float)actionData.CurrentFrame / actionData.TransitionFrames ;
                // t runs from 1/TransitionFrames up to 1. With 12 transition frames, frame 6 gives
                // t = 0.5 and frame 12 lands exactly on the decided facing.
                Quaternion newRotation = Quaternion.Slerp(actionData.StartRotation, result.Rotation, t);
                entity.KinematicCharacterMotor.SetRotation(newRotation, true);
            }
            
            // The counter is advanced here and nowhere else; PostPhysicsTick only reads it.
            actionData.CurrentFrame++;
        }
        
        public override void PostPhysicsTick(EntityProperties entity, BattleActionDecisionResult battleActionDecisionResult,
            BattleActionData battleActionData)
        {
            if (battleActionData is not AttackBattleActionData actionData)
                return;
              
            // The window includes both its start and end frame.
            if (actionData.CurrentFrame >= _attackData.HitboxStartFrame &&
                actionData.CurrentFrame <= _attackData.HitboxEndFrame)
            {
                // Hits are checked for the configured body part and also for the right ankle. A
                // defender touched by both is still handled once, because of HitEntities.
                entity.EntityHitBoxes.CheckHitsForCurrentFrame(SimContext, (attackerCol, enemyCol, hitPart) =>
                    OnEnemyHit(actionData, attackerCol, enemyCol, hitPart), _attackData.AttackingBodyPart);
                
                entity.EntityHitBoxes.CheckHitsForCurrentFrame(SimContext, (attackerCol, enemyCol, hitPart) =>
                    OnEnemyHit(actionData, attackerCol, enemyCol, hitPart), HitBoxPartType.RAnkle);
            }
            
            //Завершение действия
            if (actionData.CurrentFrame >= actionData.TotalFrames)
            {
                var animator = entity.animator;
                animator.applyRootMotion = false;
                // Calling Update(0) after Play applies the reset pose in this same step instead of
                // waiting for the next animator update.
                animator.Play(EntryStateHash, layer: 0, normalizedTime: 0f);
                animator.Update(0f);
                battleActionData.Finished = true;
            }
        }
        
        public override void Finish(EntityProperties entity, BattleActionData actionData,
            BattleActionDecisionResult result)
        {
            // Root motion is switched off here as well as at the final frame.
            entity.animator.applyRootMotion = false;
        }

        private void OnEnemyHit(AttackBattleActionData attackData, Collider attacker, Collider enemyCollider, HitBoxPartType hitPart)
        {
            var defendingEntity = enemyCollider.GetComponentInParent<EntityProperties>();
            var attackingEntity = attacker.GetComponentInParent<EntityProperties>();

            // Colliders with no EntityProperties above them are ignored.
            if (defendingEntity == null || attackingEntity == null)
                return;

            EntityId defenderId = defendingEntity.GetEntityId();
            EntityId attackerId = attackingEntity.GetEntityId();

            // Add returning false means this defender was already hit during this attack, so it is
            // skipped.
            if (!attackData.HitEntities.Add(defenderId))
                return;
            
            // Turns the local direction into world space from the attacker's facing and flattens
            // it. The default forward on an attacker facing +X gives (1,0,0). Vectors shorter than
            // 0.01 are left unnormalized.
            Vector3 knockDir = attackingEntity.KinematicCharacterMotor.Transform.TransformDirection(_attackData.LocalKnockbackDirection);
            knockDir.y = 0f;
            if (knockDir.sqrMagnitude > 0.0001f)
                knockDir.Normalize();
            
            var stuggerData = new StuggerActionData()
            {
                TotalFrames = _attackData.StuggerFrames,
                CurrentFrame = 0,
                KnockbackDirection = knockDir,
                KnockbackSpeed = _attackData.KnockbackSpeed,
                KnockbackDistance = _attackData.KnockbackDistance
            };

            // The defender is forced into a Stugger action that runs as given and carries the
            // knockback data built above.
            var stuggerActionDecisionresult = new AsIsBattleActionDeciderResult()
                { ActionType = BattleActionType.Stugger, ResultCode = BattleActionDecisionResultCode.Decided };

            var defenderAttackData = new EntityAttackedData()
            {
                ForcedActionData = stuggerData,
                ForcedDecisionResult = stuggerActionDecisionresult,
                Damage = _attackData.Damage
            };
            
            SimContext.SubmitAttack(attackerId, defenderId, hitPart,
                enemyCollider.transform.position,
                defenderAttackData);
        }
    }
}
