/*
 * Drives one channel's mixer strip: a volume slider that covers -20 to 0 dB, mute and solo
 * toggles, an instrument icon and a peak meter. Initialize must supply the PlaybackController
 * before OnEnable can load the slider and buttons from it; until then the mute, solo and slider
 * handlers leave playback alone. Button presses write to the controller, read the state back into
 * the UI, then raise a PlaybackEvents event. SetPeak sets a target that Update eases the meter
 * toward.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
    public class VolumeSlider : MonoBehaviour
    {
		/// <summary>
		/// Slider 0 maps to this floor, which is treated as silence, and slider 1 maps to TopDb,
		/// which is amplitude 1.
		/// </summary>
		const float BottomDb = -20;
		const float TopDb = 0;

        public int Channel;
        public Sprite[] Icons;
        public Image IconTarget;
        public Text Label;
        public ToggleButton muteButton;
        public Image PeakImage;
        public VolumePopup popup;
        public Slider slider;
        public ToggleButton soloButton;

        private PlaybackController controller;
        private bool frameHalver;
        /// <summary>
        /// Set while OnEnable writes slider.value, so the change callbacks that assignment fires
        /// neither write the volume back nor unmute the channel.
        /// </summary>
        private bool ignoreSliderChange;
        private bool isMuted;
        private bool isSolo;
        private float targetPeak;

        public void Initialize(PlaybackController controller)
        {
            this.controller = controller;
        }

        public void OnMuteButtonPressed()
        {
            if (controller != null)
            {
                controller.SetMute(this.Channel, !controller.GetMute(this.Channel));
                // Reads the value back from the controller rather than assuming the toggle took
                // effect, so the button always mirrors the controller's state.
                this.SetMute(controller.GetMute(this.Channel));
                Sounds.Tap();
                PlaybackEvents.Trigger(PlaybackEvents.Events.Mute, new PlaybackEvents.Pair<int, bool>
                {
                    A = this.Channel,
                    B = this.isMuted
                });
            }
        }

        public void OnSoloButtonPressed()
        {
            if (controller != null)
            {
                controller.SetSolo(this.Channel, !controller.GetSolo(this.Channel));
                this.SetSolo(controller.GetSolo(this.Channel));
                Sounds.Tap();
                PlaybackEvents.Trigger(PlaybackEvents.Events.Solo, new PlaybackEvents.Pair<int, bool>
                {
                    A = this.Channel,
                    B = this.isSolo
                });
            }
        }

        public void OnVolumeSliderEndEdit(float value)
        {
            if (this.ignoreSliderChange) return;
            PlaybackEvents.Trigger(PlaybackEvents.Events.Volume, new PlaybackEvents.Pair<int, float>
            {
                A = this.Channel,
                B = value
            });
        }

        public void OnVolumeSliderValueChanged(float value)
        {
            if (this.ignoreSliderChange) return;
            if (controller != null)
            {
                float amplitude = Helpers.FromSliderToAmplitude(BottomDb, TopDb, value);
                controller.SetVolume(this.Channel, amplitude);
            }
            // Moving the slider while muted unmutes the channel through the mute handler, which
            // also raises the Mute event.
            if (this.isMuted)
            {
                OnMuteButtonPressed();
            }
        }

        public void SetIcon(int iconIndex)
        {
            if (iconIndex < 0 || iconIndex >= Icons.Length)
            {
                Debug.LogError("Invalid index for instrument icon");
                return;
            }
            Sprite iconSprite = Icons[iconIndex];
            // Icons 1 through 4 are drawn 35% larger than the rest.
            float iconScale = (iconIndex >= 1 && iconIndex <= 4) ? 1.35f : 1.0f;
            this.SetIcon(IconTarget, iconSprite, iconScale);
        }

        public void SetLabel(string text)
        {
            Label.text = text;
        }

        public void SetMute(bool value)
        {
            this.isMuted = value;
            // The mute button's toggle is the inverse of isMuted: it shows on while the channel
            // plays. The solo button is not inverted.
            this.muteButton.SetToggle(!value);
            this.popup.UpdateSliderVisibility();
        }

        public void SetPeak(float value)
        {
            // The peak is scaled by the slider position, so a slider at 0.5 halves the meter, then
            // clamped to 0..1.
            this.targetPeak = Mathf.Clamp01(value * this.slider.value);
        }

        public void SetSolo(bool value)
        {
            this.isSolo = value;
            this.soloButton.SetToggle(value);
            this.popup.UpdateSliderVisibility();
        }

        public void UpdateSliderVisibility()
        {
            if (controller != null)
            {
                bool audible = controller.GetAudible(this.Channel);
                ColorBlock colorBlock = slider.colors;
                // A channel the controller reports as inaudible gets its slider image tinted with
                // the ColorBlock's disabled colour.
                slider.image.color = audible ? colorBlock.normalColor : colorBlock.disabledColor;
            }
        }

        void OnEnable()
        {
            if (controller != null)
            {
                this.ignoreSliderChange = true;
                float volume = controller.GetVolume(this.Channel);
                float sliderPos = Helpers.FromAmplitudeToSlider(VolumeSlider.BottomDb, VolumeSlider.TopDb, volume);
                this.slider.value = sliderPos;
                this.ignoreSliderChange = false;
                this.SetMute(controller.GetMute(this.Channel));
                this.SetSolo(controller.GetSolo(this.Channel));
            }
            // Resets the meter so it rises from empty each time the strip is shown.
            PeakImage.fillAmount = 0;
        }

        void SetIcon(Image target, Sprite iconSprite, float scale)
        {
            target.sprite = iconSprite;
            var rect = target.GetComponent<RectTransform>();
            // The size is half the sprite's pixel rect times the scale, e.g. a 200x100 sprite at
            // 1.35 gives 135x67.5.
            rect.sizeDelta = new Vector2(iconSprite.rect.width/2.0f, iconSprite.rect.height/2.0f)*scale;
        }

        void Update()
        {
            // The lerp runs only every other frame. At 60 fps each step closes about 1/60*10 ≈
            // 0.17 of the gap to the target.
            this.frameHalver = !this.frameHalver;
            if (this.frameHalver)
            {
                PeakImage.fillAmount = Mathf.Lerp(PeakImage.fillAmount, this.targetPeak, Time.deltaTime * 10.0f);
            }
        }

        static class Helpers
        {
            public static float FromAmplitudeToSlider(float bottomDb, float topDb, float amplitude)
            {
                float decibels = ToDb(amplitude);
                decibels = Mathf.Clamp(decibels, bottomDb, topDb);
                // E.g. amplitude 0.5 is about -6.02 dB, giving (−6.02+20)/20 ≈ 0.70. Amplitude 0
                // gives −infinity, which the clamp turns into -20 and a slider value of 0.
                float slider = (decibels - bottomDb) / (topDb - bottomDb);
                return slider;
            }

            public static float FromSliderToAmplitude(float bottomDb, float topDb, float slider)
            {
                // E.g. slider 0.5 gives -10 dB, which is an amplitude of about 0.316.
                float decibels = bottomDb + (slider * (topDb - bottomDb));
                // At the bottom of the slider the value is forced to −infinity, so FromDb returns
                // 0 (silence) rather than the 0.1 that -20 dB would give.
                if (Mathf.Approximately(decibels, bottomDb)) decibels = float.NegativeInfinity;
                float amplitude = FromDb(decibels);
                return amplitude;
            }

            static float FromDb(float value)
            {
                return Mathf.Pow(10f, value / 20f);
            }

            static float ToDb(float value)
            {
                return 20f * Mathf.Log10(value);
            }
        }
    }
}
