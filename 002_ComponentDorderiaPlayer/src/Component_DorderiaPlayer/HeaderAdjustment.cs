/*
 * Sets the height of this object's RectTransform while keeping its width.
 */
using UnityEngine;

namespace Component_DorderiaPlayer
{
	public class HeaderAdjustment : MonoBehaviour
	{
		public void SetHeight(float value)
		{
			RectTransform rectTransform = GetComponent<RectTransform>();
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, value);
		}
	}
}
