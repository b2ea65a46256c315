// Stand-in for the UI event system: what the pointer is over, and a click or drag on a control. The pointer is the
// host's part: it calls Click and Drag as a mouse would.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private GameObject _pointerOver;

        public static EventSystem current { get; set; }

        private void Awake() => current = this;

        public bool IsPointerOverGameObject() => _pointerOver != null && _pointerOver.activeInHierarchy;

        /// <summary>The pointer moved over a UI object, or off the UI with null.</summary>
        public void MovePointer(GameObject over) => _pointerOver = over;

        public bool Click(Button button)
        {
            MovePointer(button.gameObject);
            if (!button.IsInteractable()) return false;
            button.onClick.Invoke();
            return true;
        }

        public bool Drag(Slider slider, float value)
        {
            MovePointer(slider.gameObject);
            if (!slider.IsInteractable()) return false;
            slider.value = value;
            return true;
        }
    }
}
