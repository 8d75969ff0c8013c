// Stand-in for UnityEngine.UI.Slider (value clamped to its range, whole numbers, onValueChanged on change; not Unity's code).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float m_MinValue = 0f;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers = false;
        private float m_Value = 0f;
        private readonly SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get
            {
                return m_OnValueChanged;
            }
        }

        public float minValue
        {
            get
            {
                return m_MinValue;
            }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get
            {
                return m_MaxValue;
            }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        public bool wholeNumbers
        {
            get
            {
                return m_WholeNumbers;
            }
            set
            {
                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        /// <summary>
        /// Clamped to minValue..maxValue (rounded when wholeNumbers); listeners run only when it changes.
        /// </summary>
        public float value
        {
            get
            {
                return m_Value;
            }
            set
            {
                Set(value);
            }
        }

        private void Set(float input)
        {
            // When minValue is above maxValue the bounds are swapped here, unlike Unity's Slider,
            // whose Mathf.Clamp tests the minimum first: with min 5, max 1 and input 3, this gives
            // 3, but Unity gives 5.
            float lo = m_MinValue < m_MaxValue ? m_MinValue : m_MaxValue;
            float hi = m_MinValue < m_MaxValue ? m_MaxValue : m_MinValue;
            float v = input < lo ? lo : (input > hi ? hi : input);
            if (m_WholeNumbers)
            {
                v = (float)System.Math.Round(v);
            }
            if (v == m_Value)
            {
                return;
            }
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
