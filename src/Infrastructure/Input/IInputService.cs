using System;
using UnityEngine.InputSystem;

namespace Code.Infrastructure.Input
{
    /// <summary>
    /// Binds callbacks to actions of the input actions asset; unbinding needs the same method that was bound.
    /// </summary>
    public interface IInputService
    {
        void BindActionPerformed(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback);
        void UnbindActionPerformed(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback);
        void BindActionCancelled(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback);
        void UnbindActionCancelled(InputMap map, GameplayInputActions action, Action<InputAction.CallbackContext> callback);
    }
}
