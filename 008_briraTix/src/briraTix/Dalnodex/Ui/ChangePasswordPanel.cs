/*
 * A password-change form. Setup subscribes the panel to the event bus and creates one reusable
 * request object. Open clears all fields and focuses the current-password input. DataUpdated
 * recomputes the mismatch error and the Continue button state from the fields. Continue copies the
 * fields into the request and posts it; Back and Escape return to the user and menu panels.
 */
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class ChangePasswordPanel : BasePanel,EscapePossibleInterface
    {
        [SerializeField]
        private InputField CurrentPasswordInput;
        [SerializeField]
        private InputField NewPasswordInput;
        [SerializeField]
        private InputField ReenterNewPasswordInput;
        [SerializeField]
        private GameObject ErrorGO;
        [SerializeField]
        private GameObject ContinueButtonGO;    
        [SerializeField]
        private GameObject PasswordIsAcceptableCheck;
        [SerializeField]
        private GameObject PasswordIsNotAcceptableX;
        [SerializeField]
        private ModalSelectionPanel ModalSelectionPanel;

        /// <summary>
        /// Created once in Setup and reused for every submission, so it holds the last values
        /// posted.
        /// </summary>
        private OnRequestChangeEmailPassword OnRequestChangeEmailPassword;
        private static readonly string PasswordsMustMatchError = "Passwords must match.";

        public override void Setup()
        {
            base.Setup();
            Type = PanelType.ChangePasswordPanel;
            EventBus.Instance.Subscribe(this);
            OnRequestChangeEmailPassword = new OnRequestChangeEmailPassword();
        }

        public override void Open()
        {
            base.Open();
            CurrentPasswordInput.text = string.Empty;
            NewPasswordInput.text = string.Empty;
            ReenterNewPasswordInput.text = string.Empty;

            ErrorGO.GetComponent<Text>().text = string.Empty;
            CurrentPasswordInput.ActivateInputField();
        }

        public void DataUpdated()
        {
            // With the new password empty, the error's visibility is left as it was. A mismatch is
            // reported only once the re-entry has text, so a half-filled form shows no error
            // early.
            if (!string.IsNullOrEmpty(NewPasswordInput.text))
            { 
                if (!string.IsNullOrEmpty(ReenterNewPasswordInput.text) && !ReenterNewPasswordInput.text.Equals(NewPasswordInput.text))
                {
                    ErrorGO.GetComponent<Text>().text = PasswordsMustMatchError;
                    ErrorGO.SetActive(true);
                }
                else
                {
                    ErrorGO.SetActive(false);
                }
            }
            // "abc"/"abc" shows Continue; "abc"/"" and ""/"" do not.
            ContinueButtonGO.SetActive(ReenterNewPasswordInput.text.Equals(NewPasswordInput.text) && !string.IsNullOrEmpty(NewPasswordInput.text));
        }
        public void ContinueButtonPressed()
        {
            OnRequestChangeEmailPassword.CurrentPassword = CurrentPasswordInput.text;
            // The re-entered value serves as the new password; Continue is only visible when it
            // equals the first entry.
            OnRequestChangeEmailPassword.NewPassword = ReenterNewPasswordInput.text;
            PostEvent(OnRequestChangeEmailPassword);
            AudioManager.PlaySFX(Sounds.TurnOn);
        }
        public void BackButtonPressed()
        {
            Debug.Log("DEBUG BACKBUTTON PRESSED");
            Exit();
        }

        public void Escape()
        {
            Debug.Log("DEBUG ESCAPE PRESSED");
            Exit();
        }
        private void Exit()
        {
            // The form's fields are cleared on the next Open, not here.
            MonoBehaviourSingleton<GuiManager>.Instance.ActivateExclusivePanel(PanelType.UserPanel,PanelType.MenuPanel);
        }
    }
}
