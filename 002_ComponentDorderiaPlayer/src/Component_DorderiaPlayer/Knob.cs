/*
 * A drag control that holds a value between minValue and maxValue. Vertical drags change the value
 * and raise ValueChanged, and releasing raises EditEnd with the final value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Component_DorderiaPlayer
{
	public class Knob : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class FloatUnityEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private float minValue = 0;

		[SerializeField]
		private float maxValue = 100;

		private float value;

		public FloatUnityEvent ValueChanged = new FloatUnityEvent();
		public FloatUnityEvent EditEnd = new FloatUnityEvent();

		public float Value
		{
			get => value;
			// The value is clamped on every set.
			set => this.value = Mathf.Clamp(value, minValue, maxValue);
		}

		public void OnDrag(PointerEventData eventData)
		{
			// 200 units of vertical drag cover the whole range: with a range of 0 to 100, dragging
			// 20 up adds 10.
			Value += eventData.delta.y * (maxValue - minValue) / 200f;
			// Raised on every drag event, even when clamping leaves the value unchanged.
			ValueChanged.Invoke(Value);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			EditEnd.Invoke(Value);
		}
	}
}
