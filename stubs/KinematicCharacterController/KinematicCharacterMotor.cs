// Stand-in for Kinematic Character Controller's motor: a pose and a velocity that the controller drives.
using UnityEngine;

namespace KinematicCharacterController
{
    public interface ICharacterController
    {
        void UpdateRotation(ref Quaternion currentRotation, float deltaTime);
        void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime);
    }

    public struct KinematicCharacterMotorState
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 BaseVelocity;
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public ICharacterController CharacterController;

        private bool _hasMoveTarget;
        private Vector3 _moveTarget;

        public Vector3 TransientPosition { get; private set; }
        public Quaternion TransientRotation { get; private set; } = Quaternion.identity;
        public Transform Transform => transform;
        public Vector3 CharacterUp => TransientRotation * Vector3.up;
        public Vector3 BaseVelocity { get; set; }
        /// <summary>
        /// Velocity is BaseVelocity alone here, whereas the real motor adds the velocity of an
        /// attached rigidbody.
        /// </summary>
        public Vector3 Velocity => BaseVelocity;

        private void Awake()
        {
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;
            // Registers on Awake and leaves on destroy, so a disabled motor stays listed; the real
            // motor registers in OnEnable and leaves in OnDisable.
            if (!KinematicCharacterSystem.CharacterMotors.Contains(this)) KinematicCharacterSystem.CharacterMotors.Add(this);
        }

        private void OnDestroy() => KinematicCharacterSystem.CharacterMotors.Remove(this);

        /// <summary>There is no interpolation here, so bypassInterpolation changes nothing.</summary>
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            TransientPosition = position;
            transform.position = position;
        }

        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true)
        {
            TransientRotation = rotation;
            transform.rotation = rotation;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            SetPosition(position);
            SetRotation(rotation);
        }

        /// <summary>The next Simulate moves the motor to this point instead of by its velocity.</summary>
        public void MoveCharacter(Vector3 toPosition)
        {
            _hasMoveTarget = true;
            _moveTarget = toPosition;
        }

        internal bool TakeMoveTarget(out Vector3 target)
        {
            target = _moveTarget;
            bool had = _hasMoveTarget;
            _hasMoveTarget = false;
            return had;
        }

        public KinematicCharacterMotorState GetState() =>
            new() { Position = TransientPosition, Rotation = TransientRotation, BaseVelocity = BaseVelocity };

        /// <summary>Restores pose and velocity and drops a pending MoveCharacter.</summary>
        public void ApplyState(KinematicCharacterMotorState state, bool bypassInterpolation = true)
        {
            SetPositionAndRotation(state.Position, state.Rotation);
            BaseVelocity = state.BaseVelocity;
            _hasMoveTarget = false;
        }
    }

    /// <summary>Moving platforms are not simulated; only the list's element type.</summary>
    public class PhysicsMover : MonoBehaviour { }
}
