// Stand-in for Unity's UnityEngine.UI.Slider: a value kept within its default range 0..1.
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

		[SerializeField] float m_Value;

		public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}
}
