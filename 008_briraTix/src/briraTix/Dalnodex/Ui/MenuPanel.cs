/*
 * Runs the top menu bar: sets the heading with a fallback, notifies listeners of heading changes
 * and swaps between the back/search button and the menu button. It also forwards button presses
 * and connectivity changes to GuiManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Utilities;

namespace briraTix.Dalnodex.Ui
{
    public class MenuPanel : BasePanel, InternetConnectionPanelInterface
    {
        /// <summary>
        /// Shown whenever the requested heading is null or empty.
        /// </summary>
        private static readonly string DalnodexHeaderDefaultString = "manoké";
        
        [SerializeField]
        private Image MenuButtonImage;
        
        [SerializeField]
        private Text MenuHeaderText;

        [SerializeField]
        private GameObject SearchButtonGO;

		[SerializeField]
		private GameObject MenuButtonGO;

		/// <summary>
		/// Invoked after every heading change, if set.
		/// </summary>
		[SerializeField]
		public Action onHeaderChanged;
        
        public void AdjustHeading(string p_headerString)
        {
            if (string.IsNullOrEmpty(p_headerString) == true)
            {
                MenuHeaderText.text = DalnodexHeaderDefaultString;
            }
            else
            {
                MenuHeaderText.text = p_headerString;
            }

			if (onHeaderChanged != null)
			{
				onHeaderChanged();
			}
        }

        public void EnableBackButton(bool TorF)
        {
            SearchButtonGO.SetActive(TorF);

			// The menu button shows only when the back button is hidden and internet is up.
			MenuButtonGO.SetActive(!TorF && GuiManager.Instance.IsInternetUp);
        }

        public void LostInternetConnection()
        {
            GuiManager.Instance.LostInternetConnection();
        }

        public void BackButtonPressed()
        {
            GuiManager.Instance.OnBackButton();
        }
        
        public void LoadSearchPanel()
        {
            GuiManager.Instance.ActivateEscape();
        }

        public void AnimationFinishedAdjustColor()
        {
            MenuButtonImage.SetAllDirty();
        }

		public void InternetConnectionStatusChanged(bool p_isInternetUp)
		{
			// The menu button stays clickable only while online, and a lost connection is reported
			// to GuiManager.
			MenuButtonGO.GetComponent<Button>().interactable = p_isInternetUp;

			if (!p_isInternetUp)
			{
				LostInternetConnection();
			}
		}

        public void Profile()
        {
            // Switches to the back button before opening the user panel.
            EnableBackButton(true);
            GuiManager.Instance.ActivateExclusivePanel(PanelType.UserPanel, PanelType.MenuPanel);
        }
    }
}
