/*
 * Shows the current song's readme text in an animated popup, or a fixed fallback message when
 * there is none. Show fills the label, plays the open animation, scrolls the text to the top and
 * raises the InfoPopup event with true. Hide starts the close cross-fade, and OnAnimationClosed
 * then deactivates the object and raises the event with false. Initialize must run before Show,
 * because Show reads the readme from the controller.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace Component_DorderiaPlayer
{
    public class InfoPopup : MonoBehaviour
    {
        private const string EmptyText = "No additional information available for this song.";

        [SerializeField]
        private Text bodyLabel;

        private PlaybackController controller;

        /// <summary>
        /// Set by Hide and cleared by Show and OnAnimationClosed. Repeated Hide calls therefore
        /// start only one close animation. If Show runs while a close is still fading, the late
        /// OnAnimationClosed call does nothing and the reopened popup stays visible.
        /// </summary>
        private bool isHiding;

        [SerializeField]
        private ScrollRect scrollRect;

        public bool Escape()
        {
            this.Hide();
            return true;
        }

        public void Hide()
        {
            if (!this.isHiding)
            {
                this.isHiding = true;
                Sounds.WindowClose();
                base.GetComponent<Animator>().CrossFade("Close", 0.1f);
            }
        }

        public void Initialize(PlaybackController controller)
        {
            this.controller = controller;
        }

        public void OnAnimationClosed()
        {
            if (this.isHiding)
            {
                base.gameObject.SetActive(false);
                this.isHiding = false;
                PlaybackEvents.Trigger(PlaybackEvents.Events.InfoPopup, false);
            }
        }

        public void OnAnimationOpened()
        {
        }

        public void Show()
        {
            Sounds.WindowOpen();
            this.isHiding = false;
            base.gameObject.SetActive(true);
            base.GetComponent<Animator>().Play("Open");
            // An empty string counts as missing, the same as null, so the user sees the fallback
            // message instead of a blank body.
            this.bodyLabel.text = ((!string.IsNullOrEmpty(this.controller.ReadmeText)) ? this.controller.ReadmeText : EmptyText);
            base.StartCoroutine(this.ScrollToStart());
            PlaybackEvents.Trigger(PlaybackEvents.Events.InfoPopup, true);
        }

        private IEnumerator ScrollToStart()
        {
            // The scroll reset is delayed past the open animation's start and to the end of a
            // frame. By then the label's new text has been laid out, and setting 1 moves the view
            // to the top of the content.
            yield return new WaitForSeconds(0.1f);
            yield return new WaitForEndOfFrame();
            this.scrollRect.verticalNormalizedPosition = 1f;
            yield break;
        }
    }
}
