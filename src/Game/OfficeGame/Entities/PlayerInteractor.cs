using Code.Infrastructure.Camera;
using Code.Infrastructure.Input;
using Reflex.Attributes;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.Game.OfficeGame.Entities
{
    /// <summary>
    /// On the player: the Interact action interacts with the object the camera looks at, if it is in reach.
    /// </summary>
    public class PlayerInteractor : MonoBehaviour
    {
        [SerializeField] private float reach = 30f;

        private IInputService _inputService;
        private CameraStateMachine _cameraStateMachine;

        [Inject]
        private void Construct(IInputService inputService, CameraStateMachine cameraStateMachine)
        {
            _inputService = inputService;
            _cameraStateMachine = cameraStateMachine;
            _inputService.BindActionPerformed(InputMap.Gameplay, GameplayInputActions.Interact, Interact);
        }

        private void OnDestroy()
        {
            _inputService?.UnbindActionPerformed(InputMap.Gameplay, GameplayInputActions.Interact, Interact);
        }

        private void Interact(InputAction.CallbackContext context)
        {
            Transform view = _cameraStateMachine.Camera.transform;
            // Triggers are skipped so location volumes do not block the look.
            if (Physics.Raycast(view.position, view.forward, out RaycastHit hit, reach, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore)
                && hit.collider.GetComponentInParent<InteractableEntity>() is { } interactable)
                interactable.Interact();
        }
    }
}
