/*
 * Loads the input actions asset from Resources and enables it. Callbacks are then added to or
 * removed from the performed and canceled events of actions found by their enum names.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Code.Infrastructure.Input
{
    /// <summary>
    /// Loads the project's input actions asset and turns every map on.
    /// </summary>
    public class InputService : IInputService
    {
        private const string InputActionsPath = "Input/GameInput";

        private readonly InputActionAsset _inputActions;

        public InputService()
        {
            _inputActions = Resources.Load<InputActionAsset>(InputActionsPath);
            // Enabling the asset turns on every map at once, so Gameplay and BattleMode callbacks
            // can both fire.
            _inputActions.Enable();
        }

        public void BindActionPerformed(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback)
            => Find(map, action).performed += callback;

        public void UnbindActionPerformed(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback)
            => Find(map, action).performed -= callback;

        public void BindActionCancelled(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback)
            => Find(map, action).canceled += callback;

        public void UnbindActionCancelled(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback)
            => Find(map, action).canceled -= callback;

        /// <summary>
        /// Enum names must equal the asset's map and action names; with throwIfNotFound, a mismatch
        /// throws ArgumentException.
        /// </summary>
        private InputAction Find(InputMap map, GameplayInputActions action)
            => _inputActions.FindActionMap(map.ToString(), true).FindAction(action.ToString(), true);
    }
}
