// Stand-in for the Unity engine's UI (not rebuilt): nothing is drawn; widgets hold their state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Button : Behaviour { public bool interactable = true; }
    public class Scrollbar : Behaviour { public float value; }
    public class ScrollRect : Behaviour { public Scrollbar verticalScrollbar; }

    public class InputField : Behaviour
    {
        public string text = "";
        public bool interactable = true;
        // Focused while selected in the event system.
        public bool isFocused => EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject;
        public void ActivateInputField() => EventSystem.current.SetSelectedGameObject(gameObject);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        private void Awake() => current = this;
    }
}
