/*
 * A yes/no pop-up. Show sets the title, text and two callbacks, activates the object and plays the
 * open animation. Confirm and Cancel only invoke the callbacks. Closing goes through Hide, which
 * drops the callbacks and cross-fades to the close animation; OnAnimationClosed then deactivates
 * the object, and isHiding stops a close from restarting mid-way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
    public class ConfirmationPopup : MonoBehaviour
    {
        private Action cancel;
        private Action confirm;
        [SerializeField]
        private Text contentLabel;

        [SerializeField]
        private Text titleLabel;

        private bool isHiding;

        public void Cancel()
        {
            // Does not close the pop-up itself; the callback or a Hide call must do that.
            if (cancel != null) cancel();
        }

        public void Confirm()
        {
            if (confirm != null) confirm();
        }

        public void Hide()
        {
            // Callbacks are cleared first, so a press during the close animation does nothing.
            confirm = null;
            cancel = null;
            OnClosePanel();
        }

        public void Show(string title, string content, Action confirm, Action cancel)
        {
            titleLabel.text = title;
            contentLabel.text = content;
            this.confirm = confirm;
            this.cancel = cancel;
            gameObject.SetActive(true);
            AudioManager.PlaySFX(Sounds.WindowOpen);
            GetComponent<Animator>().Play("Open");
        }
        public void OnClosePanel()
        {
            // Ignored while a close is already running.
            if (!isHiding)
            {
                isHiding = true;
                AudioManager.PlaySFX(Sounds.WindowClose);
                GetComponent<Animator>().CrossFade("Close", 0.1f);
            }
        }
        public bool IsHiding
        {
            get { return isHiding; }
        }

        public void OnAnimationClosed()
        {
            // Resetting isHiding here lets the next close run.
            if (isHiding)
            {
                gameObject.SetActive(false);
                isHiding = false;
            }
        }

        public void OnAnimationOpened()
        {
            
        }
    }
}
