/*
 * Shows a level as the fill of an image, clamped to the range 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class LevelsIndicator : MonoBehaviour
	{
		[SerializeField]
		private Image image;

		public float Value
		{
			set => image.fillAmount = Mathf.Clamp01(value);
		}
	}
}
