using Code.OfficeGame.BattleMode.Actions;
using UnityEngine;

namespace Code.Game.Entities
{
    public static class EntityPropertiesExtensions
    {
        /// <summary>
        /// Moves the motor to where root motion has carried the animated body and puts the body back at the motor's
        /// origin, so the motor alone holds the entity's pose.
        /// </summary>
        public static void SyncRootMotionToMotor(this EntityProperties entity, bool preserveVelocity)
        {
            var motor = entity.KinematicCharacterMotor;
            Transform body = entity.animator.transform;

            if (body != motor.Transform)
            {
                motor.SetPositionAndRotation(body.position, body.rotation, true);
                body.localPosition = Vector3.zero;
                body.localRotation = Quaternion.identity;
            }

            if (!preserveVelocity)
                motor.BaseVelocity = Vector3.zero;
        }
    }
}
