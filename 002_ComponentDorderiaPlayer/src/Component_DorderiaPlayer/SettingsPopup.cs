/*
 * A settings popup that toggles interface auto-hide, picks one of three note-name styles and steps
 * the notation-only transpose held by PlaybackView. Each change is saved on the controller or the
 * view, the toggles are refreshed, and a PlaybackEvents entry is raised. Show and Hide follow the
 * same open and close animation pattern as the other popups, with isHiding guarding the close.
 * Initialize must run before Show, because the toggles read the controller's state.
 */
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace Component_DorderiaPlayer
{
    public class SettingsPopup : MonoBehaviour
    {
        public enum NotationStyle
        {
            /// <summary>
            /// The order matters because ButtonNotationStyle casts the int it is given to this
            /// enum, and UpdateNoteNameModeToggles matches toggle i to the same value.
            /// </summary>
            Indian,
            Western,
            None
        }

        [SerializeField]
        private PlaybackView playbackView;

        [SerializeField]
        private ToggleButton autoHide;

        private PlaybackController controller;

        private bool isHiding;

        [SerializeField]
        private ToggleButton[] notationStyles;

        [SerializeField]
        private Text transposeLabel;

        [UsedImplicitly]
        public void ButtonAutoHide()
        {
            this.controller.AutoHideInterface = !this.controller.AutoHideInterface;
            this.UpdateAutoHideToggle();
            Sounds.Tap();
            PlaybackEvents.Trigger(PlaybackEvents.Events.AutoHide, this.controller.AutoHideInterface);
        }

        [UsedImplicitly]
        public void ButtonNotationStyle(int value)
        {
            int noteNameMode = this.controller.NoteNameMode;
            this.controller.NoteNameMode = value;
            this.UpdateNoteNameModeToggles();
            // The toggles are refreshed every time, but the tap and the NotationStyle event happen
            // only when the style actually changes.
            if (noteNameMode != value)
            {
                Sounds.Tap();
                PlaybackEvents.Trigger(PlaybackEvents.Events.NotationStyle, (NotationStyle)value);
            }
        }

        public bool Escape()
        {
            this.Hide();
            return true;
        }

        public void TransposeNotationPressed(bool increase)
        {
            Debug.Log("Plus button " + increase);
            Sounds.Tap();

            // Goes through the serialized playbackView. The label refresh below looks the view up
            // among the parents instead.
            playbackView.SetNotationTranspose(increase);
            UpdateTransposeLabel();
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
            // Needs a PlaybackView among this object's parents, since UpdateTransposeLabel looks
            // it up there.
            UpdateTransposeLabel();
        }

        public void OnAnimationClosed()
        {
            if (this.isHiding)
            {
                base.gameObject.SetActive(false);
                this.isHiding = false;
                PlaybackEvents.Trigger(PlaybackEvents.Events.SettingsPopup, false);
            }
        }

        public void OnAnimationOpened()
        {
            UpdateTransposeLabel();
        }

        public void Show()
        {
            this.UpdateAutoHideToggle();
            this.UpdateNoteNameModeToggles();
            Sounds.WindowOpen();
            this.isHiding = false;
            base.gameObject.SetActive(true);
            base.GetComponent<Animator>().Play("Open");
            PlaybackEvents.Trigger(PlaybackEvents.Events.SettingsPopup, true);
        }

        private void UpdateAutoHideToggle()
        {
            this.autoHide.SetToggle(this.controller.AutoHideInterface);
        }

        private void UpdateNoteNameModeToggles()
        {
            int noteNameMode = this.controller.NoteNameMode;
            // Expects at least three toggles, one for each style value 0..2. Exactly one is set on
            // when the stored mode falls in that range.
            for (int i = 0; i < 3; i++)
            {
                this.notationStyles[i].SetToggle(noteNameMode == i);
            }
        }

        void UpdateTransposeLabel()
        {
            // The PlaybackView is looked up among the parents on each call. The label shows only
            // the notation offset, not the audio transpose.
            PlaybackView playbackView = GetComponentInParent(typeof(PlaybackView)) as PlaybackView;
            this.transposeLabel.text = playbackView.notationTransposeOffset.ToString();
        }
    }
}
