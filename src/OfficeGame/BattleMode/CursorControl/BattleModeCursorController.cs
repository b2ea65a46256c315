using System;
using Code.Infrastructure.Input;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.CursorControl
{
    /// <summary>
    /// Frees the cursor while FreeCursor is held in battle mode and locks it again on release.
    /// </summary>
    public class BattleModeCursorController : IDisposable
    {
        private IInputService _inputService;
        
        public BattleModeCursorController(IInputService inputService)
        {
            _inputService = inputService;
            _inputService.BindActionPerformed(
                InputActionMapType.BattleMode,
                InputAction.FreeCursor,
                EnableCursor
            );
            _inputService.BindActionCancelled(
                InputActionMapType.BattleMode,
                InputAction.FreeCursor,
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

        /// <summary>
        /// Has to unbind the same method groups that were bound, or the handlers stay registered.
        /// </summary>
        public void Dispose()
        {
            _inputService.UnbindActionPerformed(
                InputActionMapType.BattleMode,
                InputAction.FreeCursor,
                EnableCursor
            );
            _inputService.UnbindActionCancelled(
                InputActionMapType.BattleMode,
                InputAction.FreeCursor,
                DisableCursor
            );
        }
    }
}
