using UnityEngine;

namespace Code.Game.Gameplay.Player
{
    /// <summary>
    /// Inputs of a character that is not driven by a device: a world-space move vector and the facing to turn to.
    /// </summary>
    public struct AICharacterInputs
    {
        public Vector3 MoveVector;
        public Quaternion Look;
    }
}
