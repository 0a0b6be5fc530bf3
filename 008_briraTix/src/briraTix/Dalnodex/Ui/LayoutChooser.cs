using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Picks the main menu layout that fits the screen: the landscape one on a wide screen, if the scene has one.
	/// </summary>
	public class LayoutChooser : MonoBehaviour
	{
		[SerializeField]
		private MainMenuLayoutBase portraitLayout;

		[SerializeField]
		private MainMenuLayoutBase landscapeLayout;

		public MainMenuLayoutBase CurrentLayout
		{
			get { return Screen.width > Screen.height && landscapeLayout != null ? landscapeLayout : portraitLayout; }
		}

		private void Awake()
		{
			if (landscapeLayout != null && portraitLayout != null)
			{
				landscapeLayout.gameObject.SetActive(IsLandscapeLayout());
				portraitLayout.gameObject.SetActive(IsPortraitLayout());
			}
		}

		public bool IsLandscapeLayout()
		{
			return CurrentLayout is MainMenuLandscapeLayout;
		}

		public bool IsPortraitLayout()
		{
			return !IsLandscapeLayout();
		}
	}
}
