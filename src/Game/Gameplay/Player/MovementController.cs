using KinematicCharacterController;
using UnityEngine;

namespace Code.Game.Gameplay.Player
{
    /// <summary>
    /// Drives a KinematicCharacterMotor from inputs: walks along the move vector at MaxStableMoveSpeed and turns to
    /// the look direction. A frozen character neither moves nor turns by itself.
    /// </summary>
    public class MovementController : MonoBehaviour, ICharacterController
    {
        public KinematicCharacterMotor Motor;
        public float MaxStableMoveSpeed = 3f;

        public bool Freeze { get; set; }
        public Vector3 MoveInputVector { get; set; }
        public Vector3 LookInputVector { get; set; }
        /// <summary>
        /// Velocity added once, on the next motor update.
        /// </summary>
        public Vector3 InternalVelocityAdd { get; set; }

        private void Awake()
        {
            Motor.CharacterController = this;
        }

        public void SetInputs(ref AICharacterInputs inputs)
        {
            MoveInputVector = inputs.MoveVector;
            LookInputVector = inputs.Look * Vector3.forward;
        }

        public void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
        {
            if (Freeze || LookInputVector.sqrMagnitude < 0.0001f)
                return;

            currentRotation = Quaternion.LookRotation(LookInputVector, Motor.CharacterUp);
        }

        public void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
        {
            currentVelocity = Freeze ? Vector3.zero : MoveInputVector * MaxStableMoveSpeed + InternalVelocityAdd;
            InternalVelocityAdd = Vector3.zero;
        }
    }
}
