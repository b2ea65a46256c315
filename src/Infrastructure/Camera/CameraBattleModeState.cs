using Code.Infrastructure.Input;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.Infrastructure.Camera
{
    /// <summary>
    /// Turns the camera with the Look input while the player is not deciding in the action menu, so the deciders'
    /// ray from the camera can aim at the ground.
    /// </summary>
    public class CameraBattleModeState : CameraState
    {
        private const float DegreesPerLookUnit = 0.1f;
        private const float MaxPitch = 89f;

        public bool battleDeciding;

        private readonly IInputService _inputService;
        private Transform _cameraTransform;
        private float _yaw;
        private float _pitch;

        public CameraBattleModeState(IInputService inputService)
        {
            _inputService = inputService;
        }

        public override void Enter(UnityEngine.Camera camera)
        {
            _cameraTransform = camera.transform;
            Vector3 euler = _cameraTransform.eulerAngles;
            _yaw = euler.y;
            // Euler angles come in 0..360, so a pitch above the horizon reads as a large angle.
            _pitch = euler.x > 180f ? euler.x - 360f : euler.x;
            _inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Look, Look);
        }

        public override void Exit()
        {
            _inputService.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Look, Look);
        }

        private void Look(InputAction.CallbackContext context)
        {
            if (battleDeciding)
                return;

            Vector2 delta = context.ReadValue<Vector2>() * DegreesPerLookUnit;
            _yaw += delta.x;
            _pitch = Mathf.Clamp(_pitch - delta.y, -MaxPitch, MaxPitch);
            _cameraTransform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
        }
    }
}
