// Stand-in for UnityEngine.UI.InputField: the edited text, shown in its Text component and reported on change, and keyboard focus.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        Text m_TextComponent;
        string m_Text = "";

        public OnChangeEvent onValueChanged => m_OnValueChanged;

        /// <summary>The Text that shows what is typed, wired by the host as the scene would.</summary>
        public Text textComponent
        {
            get => m_TextComponent;
            set
            {
                m_TextComponent = value;
                UpdateLabel();
            }
        }

        /// <summary>Null becomes empty. A change updates textComponent and invokes onValueChanged, as typing does; a host
        /// types by setting it.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Takes the keyboard focus; nothing reads it here.</summary>
        public void ActivateInputField() { }

        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }
    }
}
