/*
 * Sets a slider's value from where a click landed, taking the click's height within this rectangle
 * as a fraction, clamped to 0..1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class SliderButtonHack : MonoBehaviour, IPointerClickHandler
	{
		private RectTransform rectTransform;

		[SerializeField]
		private Slider slider;


		public void OnPointerClick(PointerEventData eventData)
		{
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.pressPosition, eventData.pressEventCamera, out Vector2 localPosition);
			float height = rectTransform.rect.height;
			// The local point is measured from the rect's pivot, so with a bottom pivot a click 50
			// units up a 200-high rect gives 0.25.
			float value = localPosition.y / height;
			slider.value = Mathf.Clamp01(value);
		}
	}
}
