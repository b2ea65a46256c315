/*
 * Captures one battle entity at a moment: motor pose and state, bone pose, current health,
 * movement-controller inputs and freeze flag, and animator playback. ApplyVisualOnly puts back
 * only the motor pose and the bones, so the entity looks as captured without its simulation state
 * changing. RestoreForSimulation restores the controller, motor, health and animator before the
 * bones, so the entity can be simulated forward from that point. The same cached bone array must
 * be passed to capture and to restore because bones are matched by index.
 */
using Code.Game.Gameplay.Player;
using Code.OfficeGame.BattleMode.Actions.Player;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Health;
using UnityEngine;
using KinematicCharacterController;

namespace Code.OfficeGame.BattleMode.Actions
{
    public struct EntitySnapshot
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public BonePoseSnapshot BonePose;
        public HealthData CurrentHealth;

        public KinematicCharacterMotorState MotorState;
        public bool IsFrozen;
        public Vector3 MoveInputVector;
        public Vector3 LookInputVector;
        public Vector3 InternalVelocityAdd;

        public AnimatorSnapshot AnimatorSnapshot;
        
        /// <summary>
        /// The motor and movement controller must be set. A missing EntityHealth leaves
        /// CurrentHealth at its default, and a missing animator gives an empty animator snapshot.
        /// </summary>
        public static EntitySnapshot GetSnapshot(EntityProperties entity, Transform[] cachedBones)
        {
            KinematicCharacterMotor motor = entity.KinematicCharacterMotor;
            MovementController controller = entity.MovementController;

            return new EntitySnapshot
            {
                Position = motor.TransientPosition,
                Rotation = motor.TransientRotation,
                BonePose = BonePoseSnapshot.Capture(cachedBones),
                CurrentHealth = entity.EntityHealth != null ? entity.EntityHealth.HealthData.CurrentValue : default(HealthData),

                MotorState = motor.GetState(),
                IsFrozen = controller.Freeze,
                MoveInputVector = controller.MoveInputVector,
                LookInputVector = controller.LookInputVector,
                InternalVelocityAdd = controller.InternalVelocityAdd,
                
                AnimatorSnapshot = Actions.AnimatorSnapshot.GetSnapshot(entity.animator)
            };
        }

        public static void ApplyVisualOnly(
            EntityProperties entity,
            Transform[] cachedBones,
            in EntitySnapshot snapshot)
        {
            // Only the motor pose and the bones change; controller inputs, motor state, health and
            // animator keep their current values.
            entity.KinematicCharacterMotor.SetPositionAndRotation(
                snapshot.Position,
                snapshot.Rotation
            );
            snapshot.BonePose.ApplyTo(cachedBones);
        }

        public static void RestoreForSimulation(
            EntityProperties entity,
            Transform[] cachedBones,
            in EntitySnapshot snapshot)
        {
            KinematicCharacterMotor motor = entity.KinematicCharacterMotor;
            MovementController controller = entity.MovementController;

            controller.Freeze = snapshot.IsFrozen;
            controller.MoveInputVector = snapshot.MoveInputVector;
            controller.LookInputVector = snapshot.LookInputVector;
            controller.InternalVelocityAdd = snapshot.InternalVelocityAdd;
            motor.ApplyState(snapshot.MotorState);
            // A missing EntityHealth skips health, matching how the capture handles it.
            if (entity.EntityHealth != null)
                entity.EntityHealth.SetHealthData(snapshot.CurrentHealth);

            snapshot.AnimatorSnapshot.RestoreTo(entity.animator);
            
            // Bones are written last, so the captured pose replaces whatever the animator's Update
            // calls inside RestoreTo left on them.
            snapshot.BonePose.ApplyTo(cachedBones);
        }
    }
}
