/*
 * Marks graphics for recolouring. Apply finds every ThemeGraphic under root, including inactive
 * ones, and sets the colour of its Graphic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class ThemeGraphic : MonoBehaviour
	{
		public static void Apply(GameObject root, Color color)
		{
			foreach (ThemeGraphic themeGraphic in root.GetComponentsInChildren<ThemeGraphic>(true))
			{
				themeGraphic.GetComponent<Graphic>().color = color;
			}
		}
	}
}
