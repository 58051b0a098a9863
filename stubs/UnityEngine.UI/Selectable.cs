// Stand-in for UnityEngine.UI's Selectable and Button: interactable flag, sprite-swap settings, selection, and a host's click.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        bool m_Interactable = true;
        Transition m_Transition = Transition.ColorTint;
        SpriteState m_SpriteState;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Transition transition
        {
            get => m_Transition;
            set => m_Transition = value;
        }

        public SpriteState spriteState
        {
            get => m_SpriteState;
            set => m_SpriteState = value;
        }

        /// <summary>Makes this the current EventSystem's selected object; does nothing without an EventSystem.</summary>
        public void Select()
        {
            if (EventSystem.current == null) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Whether a click reaches this control: active, enabled and interactable.</summary>
        internal bool CanClick => isActiveAndEnabled && m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        /// <summary>A host's click: invokes onClick unless the button is inactive or not interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!CanClick) return;
            m_OnClick.Invoke();
        }
    }
}
