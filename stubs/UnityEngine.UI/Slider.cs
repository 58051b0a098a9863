// Stand-in for UnityEngine.UI.Slider: a value clamped to its range that reports its changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        SliderEvent m_OnValueChanged = new SliderEvent();
        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;

        public SliderEvent onValueChanged => m_OnValueChanged;

        /// <summary>The range a host sets up as the scene would (0..1 by default); changing it re-clamps the value.</summary>
        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        /// <summary>Clamped to minValue..maxValue; a change invokes onValueChanged with the new value.</summary>
        public float value
        {
            get => m_Value;
            set => Set(value);
        }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == clamped) return;
            m_Value = clamped;
            m_OnValueChanged.Invoke(clamped);
        }
    }
}
