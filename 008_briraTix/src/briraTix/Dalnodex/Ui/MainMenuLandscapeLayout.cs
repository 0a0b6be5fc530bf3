/*
 * Landscape main menu layout that adds an overlay area and shows or hides all its bar objects
 * together; LayoutChooser treats a layout as landscape by this type.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	public class MainMenuLandscapeLayout : MainMenuLayoutBase
	{
		public Transform overlayArea;

		[SerializeField]
		private GameObject[] bars;

		public void SetBarsActive(bool active)
		{
			foreach (var bar in bars)
			{
				bar.SetActive(active);
			}
		}
	}
}
