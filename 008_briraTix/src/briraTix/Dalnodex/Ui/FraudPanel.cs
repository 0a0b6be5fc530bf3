/*
 * Message popup with a title, a body and an optional callback. Show fills it through Setup and
 * activates it via GuiManager. The button and escape both start the close animation, and
 * OnAnimationClosed then deactivates the panel and runs the callback. The isHiding flag links
 * those two steps, so repeated presses play the close only once and a close event with no pending
 * close does nothing.
 */
namespace briraTix.Dalnodex.Ui
{
    using System;

    using UnityEngine;
    using UnityEngine.UI;

    using briraTix.Dalnodex.Enum;
    using briraTix.Dalnodex.Utilities;

    public class FraudPanel : BasePanel, EscapePossibleInterface
    {
        private Action SelectionAction;
        
        [SerializeField]
        private Text BodyText = null;
        [SerializeField]
        private Text TitleText = null;

        /// <summary>
        /// True from the start of the close animation until OnAnimationClosed handles it.
        /// </summary>
        private bool isHiding = false;

        public FraudPanel()
        {

        }

        /// <summary>
        /// Null title or body is passed straight to the labels; nothing happens if GuiManager has
        /// no panel for PanelType.Fraud.
        /// </summary>
        public static void Show(string title = null, string body = null, Action callback = null)
        {
            FraudPanel panel = MonoBehaviourSingleton<GuiManager>.Instance.GetPanel<FraudPanel>(PanelType.Fraud);
            if (panel != null)
            {
                panel.Setup(title, body, callback);
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(true, PanelType.Fraud);
            }
        }

        private void TriggerCallback()
        {
            var action = SelectionAction;
            // The callback is cleared before it runs, so it fires at most once for each Setup.
            SelectionAction = null;
            if (action != null)
            {
                action();
            }
        }

        public void ButtonPressed()
        {
            ClosePopup();
        }

        public void Escape()
        {
            ButtonPressed();
        }

        public void Setup(string title, string body, Action callback = null)
        {
            TitleText.text = title;
            BodyText.text = body;
            SelectionAction = callback;
        }

        public override void Open()
        {
            base.Open();
            AudioManager.PlaySFX(Sounds.WindowOpen);
            GetComponent<Animator>().Play("Open");
        }

        /// <summary>
        /// The guard keeps a second press during the close from replaying the sound and the
        /// animation.
        /// </summary>
        private void ClosePopup()
        {
            if (!isHiding)
            {
                isHiding = true;
                AudioManager.PlaySFX(Sounds.WindowClose);
                GetComponent<Animator>().CrossFade("Close", 0.1f);
            }
        }

        public void OnAnimationOpened()
        {

        }

        /// <summary>
        /// The panel is deactivated and isHiding cleared before the callback runs, so a callback
        /// that calls Show again gets a fresh, closable popup.
        /// </summary>
        public void OnAnimationClosed()
        {
            if (isHiding)
            {
                MonoBehaviourSingleton<GuiManager>.Instance.ActivatePanel(false, PanelType.Fraud);
                isHiding = false;
                TriggerCallback();
            }
        }
    }
}
