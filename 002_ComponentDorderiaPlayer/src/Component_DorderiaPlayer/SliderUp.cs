/*
 * Re-raises a pointer release on this object as OnEndEdit, passing the slider's current value, so
 * listeners hear only when the press ends.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class SliderUp : MonoBehaviour, IPointerUpHandler
	{
		public Slider.SliderEvent OnEndEdit = new Slider.SliderEvent();

		[SerializeField]
		private Slider slider;


		public void OnPointerUp(PointerEventData eventData)
		{
			OnEndEdit.Invoke(slider.value);
		}
	}
}
