// Stand-in for Unity's Slider (UnityEngine.UI): a value kept within [minValue, maxValue], re-clamped when the limits
// change; onValueChanged reports each change. While selected, a move left or right steps it by a tenth of its range.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IMoveHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged => m_OnValueChanged;

        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }

        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            float step = (m_MaxValue - m_MinValue) * 0.1f;
            if (eventData.moveDir == MoveDirection.Left) Set(m_Value - step);
            else if (eventData.moveDir == MoveDirection.Right) Set(m_Value + step);
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }
}
