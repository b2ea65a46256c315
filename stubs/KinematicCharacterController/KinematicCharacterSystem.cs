// Stand-in for Kinematic Character Controller's system: steps the motors only when the caller asks.
using System.Collections.Generic;
using UnityEngine;

namespace KinematicCharacterController
{
    public static class KinematicCharacterSystem
    {
        public static List<KinematicCharacterMotor> CharacterMotors = new();
        public static List<PhysicsMover> PhysicsMovers = new();

        /// <summary>One step: the controller turns and accelerates each active motor, which then moves to its
        /// MoveCharacter target or by its velocity. There is no collision solving: motors pass through everything.
        /// Movers are not simulated.</summary>
        public static void Simulate(float deltaTime, List<KinematicCharacterMotor> motors, List<PhysicsMover> movers)
        {
            for (int i = 0; i < motors.Count; i++)
            {
                KinematicCharacterMotor motor = motors[i];
                if (motor == null || !motor.gameObject.activeInHierarchy) continue;
                Quaternion rotation = motor.TransientRotation;
                if (motor.CharacterController != null)
                {
                    motor.CharacterController.UpdateRotation(ref rotation, deltaTime);
                    Vector3 velocity = motor.BaseVelocity;
                    motor.CharacterController.UpdateVelocity(ref velocity, deltaTime);
                    motor.BaseVelocity = velocity;
                }
                Vector3 position = motor.TakeMoveTarget(out Vector3 target) ? target : motor.TransientPosition + motor.BaseVelocity * deltaTime;
                motor.SetPositionAndRotation(position, rotation);
            }
        }

        internal static void Reset()
        {
            CharacterMotors.Clear();
            PhysicsMovers.Clear();
        }
    }
}
