/*
 * Base component for scene objects that respond to an interaction call.
 */
using UnityEngine;

namespace Code.Game.OfficeGame.Entities
{
    public abstract class InteractableEntity : MonoBehaviour
    {
        public abstract void Interact();
    }
}
