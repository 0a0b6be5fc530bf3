/*
 * Shows a yes/no modal with a checkbox. Setup fills the texts and stores the callback, and
 * pressing the checkbox flips a flag shown by an image. A yes or no press passes the choice and
 * the checkbox state to the callback, then deactivates this panel through GuiManager.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using briraTix.Dalnodex.Utilities;
using briraTix.Dalnodex.Enum;

namespace briraTix.Dalnodex.Ui
{
    public class ModalCheckBoxYesNoPanel : ModalPanel
    {
        [SerializeField]
        private Text titleText;

        [SerializeField]
        private Text bodyText;

		[SerializeField]
		private Text checkboxText;

        [SerializeField]
        private Text noText;

        [SerializeField]
        private Text yesText;

        [SerializeField]
        private Image checkBoxOnImage;

		/// <summary>
		/// Not reset by Setup, so the checkbox state carries over between uses; Setup only syncs
		/// the image to it.
		/// </summary>
		private bool isCheckBoxMarked;

		private Action<bool,bool> onSelectionAction;
        
		public void CheckmarkboxPressed()
		{
			isCheckBoxMarked = !isCheckBoxMarked;
			checkBoxOnImage.enabled = isCheckBoxMarked;

		}
        
        public void ButtonPressed(bool pressed)
        {
            // The callback receives the pressed choice first and the checkbox state second;
            // without a callback, the panel still closes.
            onSelectionAction?.Invoke(pressed, isCheckBoxMarked);

			GuiManager.Instance.ActivatePanel(false, Type);
        }

		public void Setup(string title, string body, string checkboxText, string noText, string yesText, Action<bool,bool> onSelectionActionCallback)
        {
            titleText.text = title;
            bodyText.text = body;
            this.noText.text = noText;
            this.yesText.text = yesText;
 			this.checkboxText.text = checkboxText;
			onSelectionAction = onSelectionActionCallback;
			checkBoxOnImage.enabled = isCheckBoxMarked;
		}

    }
}
