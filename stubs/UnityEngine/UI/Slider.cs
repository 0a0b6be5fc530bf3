// Stand-in for Unity's UnityEngine.UI.Slider: a value kept within minValue..maxValue (whole numbers if asked); a change raises onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }

		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }

		public virtual float value { get { return m_Value; } set { Set(value, true); } }

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		void Set(float input, bool sendCallback)
		{
			float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers)
			{
				clamped = Mathf.Round(clamped);
			}
			if (m_Value == clamped)
			{
				return;
			}
			m_Value = clamped;
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(clamped);
			}
		}
	}
}
