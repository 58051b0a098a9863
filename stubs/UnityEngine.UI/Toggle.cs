// Stand-in for UnityEngine.UI's Toggle and ToggleGroup: an on/off value that reports changes, a click that flips it, one-on groups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        bool m_IsOn;
        ToggleGroup m_Group;

        /// <summary>Setting a new value invokes onValueChanged; an active toggle in a group turns the group's others off, and
        /// stays on if it is the group's last one on and the group doesn't allow switching off.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set => Set(value);
        }

        /// <summary>A toggle is a member of its group while it is active and enabled.</summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.Unregister(this);
                m_Group = value;
                if (m_Group == null || !isActiveAndEnabled) return;
                m_Group.Register(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this);
            }
        }

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && isActiveAndEnabled)
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.m_AllowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (m_IsOn == value) onValueChanged.Invoke(m_IsOn);
        }

        /// <summary>A host's click: flips isOn unless the toggle is inactive or not interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!CanClick) return;
            isOn = !isOn;
        }

        void OnEnable()
        {
            if (m_Group != null) m_Group.Register(this);
        }

        void OnDisable()
        {
            if (m_Group != null) m_Group.Unregister(this);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ToggleGroup : MonoBehaviour
    {
        [NonSerialized] readonly List<Toggle> _toggles = new List<Toggle>();

        internal bool m_AllowSwitchOff;

        /// <summary>Whether every toggle of the group may be off (false by default, as in Unity).</summary>

        public IEnumerable<Toggle> ActiveToggles() => _toggles.Where(t => t.isOn);

        internal bool AnyTogglesOn() => _toggles.Any(t => t.isOn);

        internal void Register(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        internal void Unregister(Toggle toggle) => _toggles.Remove(toggle);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles.ToList())
                if (other != toggle) other.isOn = false;
        }
    }
}
