/*
 * Switches the cursor between confined and locked in battle mode by binding the FreeCursor action
 * of the BattleMode input map. Performing the action confines the cursor to the window, and
 * cancelling it locks the cursor again. The bindings are made in the constructor, and Dispose must
 * be called to remove them.
 */
using System;
using Code.Infrastructure.Input;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.CursorControl
{
    public class BattleModeCursorController : IDisposable
    {
        private IInputService _inputService;
        
        public BattleModeCursorController(IInputService inputService)
        {
            _inputService = inputService;
            _inputService.BindActionPerformed(
                InputMap.BattleMode,
                GameplayInputActions.FreeCursor,
                EnableCursor
            );
            _inputService.BindActionCancelled(
                InputMap.BattleMode,
                GameplayInputActions.FreeCursor,
                DisableCursor
            );
        }

        private void EnableCursor(UnityEngine.InputSystem.InputAction.CallbackContext obj)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
        
        private void DisableCursor(UnityEngine.InputSystem.InputAction.CallbackContext obj)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }

        public void Dispose()
        {
            // Unbinding passes the same method groups that were bound. Delegates made from the
            // same instance method on the same object compare equal, so these handlers are found
            // and removed.
            _inputService.UnbindActionPerformed(
                InputMap.BattleMode,
                GameplayInputActions.FreeCursor,
                EnableCursor
            );
            _inputService.UnbindActionCancelled(
                InputMap.BattleMode,
                GameplayInputActions.FreeCursor,
                DisableCursor
            );
        }
    }
}
