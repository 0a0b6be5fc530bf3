/*
 * Drives a two-row karaoke mixer panel for a shared AudioMixer, with one row for the backing layer
 * and one for the voice layer. Initialize must run first. It clones the hidden prototype row
 * twice, routes each row's knob and seek requests to mixer layers 0 and 1, and routes knob
 * releases to PlaybackEvents. SetBackingTrack and SetVoiceTrack then bind each row to a layer.
 * Every LateUpdate moves both playback markers and level meters, and while recording it builds the
 * voice waveform live from microphone peaks, one bucket at a time.
 */
using System;
using Component_Ongaku;
using UnityEngine;

namespace Component_DorderiaPlayer
{
    public class KaraokeTracksView : MonoBehaviour
    {
        private KaraokeTracksViewItem backingTrack;
        private Func<bool> checkIfIsRecording;
        private Func<float> getWarmupDuration;
        private bool initialized;
        /// <summary>
        /// Loudest microphone reading seen since the current waveform bucket began; it is reset to
        /// zero whenever the bucket index changes.
        /// </summary>
        private float max;
        private AudioMixer mixer;
        /// <summary>
        /// Bucket index of the last waveform step while recording; -1 means no bucket has been seen
        /// yet, so the first computed index counts as a change.
        /// </summary>
        private int previousIndex = -1;
        [SerializeField]
        private KaraokeTracksViewItem prototype;
        private KaraokeTracksViewItem voiceTrack;

        /// <summary>
        /// Raised after every pan change as well as every volume change.
        /// </summary>
        public event Action AnyVolumeChanged;
        public event Action<float>  Seeked;

        /// <summary>
        /// value is a 0..1 fraction of the track, scaled by layer 0's duration, so 0.25 of a 200 s
        /// track seeks to 50 s. While recording the call does nothing at all, and Seeked is not
        /// raised.
        /// </summary>
        public void ChangeSeek(float value)
        {
            if (checkIfIsRecording != null && checkIfIsRecording())
            {
                return;
            }

            // With no layers the mixer is not seeked, but Seeked still fires with the raw
            // fraction.
            int layers = mixer.Layers.Count;

            if (layers > 0)
            {
                float t = value * mixer.Layers[0].AudioData.Duration;

                mixer.Seek(t);
            }

            if (Seeked != null)
            {
                Seeked(value);
            }
        }

        /// <summary>
        /// Must be called before the other methods; until then LateUpdate returns early. Each call
        /// clones two more rows from the prototype.
        /// </summary>
        public void Initialize(AudioMixer mixer, Func<bool> checkIfIsRecording, Func<float> getWarmupDuration)
        {
            this.mixer = mixer;
            this.checkIfIsRecording = checkIfIsRecording;
            this.getWarmupDuration = getWarmupDuration;

            // The prototype stays hidden and serves only as the template for the two clones.
            prototype.gameObject.SetActive(false);

            backingTrack = Instantiate(prototype, prototype.transform.parent, false);
            voiceTrack = Instantiate(prototype, prototype.transform.parent, false);

            backingTrack.gameObject.SetActive(true);
            voiceTrack.gameObject.SetActive(true);

            backingTrack.name = "BackingTrackView";
            voiceTrack.name = "VoiceTrackView";

            // Row controls map to fixed mixer layers, backing row to layer 0 and voice row to
            // layer 1, whatever layer index SetBackingTrack or SetVoiceTrack later displays.
            backingTrack.RequestedVolumeChange += value => ChangeVolume(0, value);
            voiceTrack.RequestedVolumeChange += value => ChangeVolume(1, value);

            backingTrack.RequestedPanChange += value => ChangePan(0, value);
            voiceTrack.RequestedPanChange += value => ChangePan(1, value);

            // Releasing a knob publishes its final value, paired with the layer index, as a
            // playback event; continuous knob changes only touch the mixer.
            backingTrack.RequestedVolumeEditEnd += value => PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeVolume, new PlaybackEvents.Pair<int, float> {A = 0, B = value});
            voiceTrack.RequestedVolumeEditEnd += value => PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokeVolume, new PlaybackEvents.Pair<int, float> {A = 1, B = value});

            backingTrack.RequestedPanEditEnd += value => PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokePan, new PlaybackEvents.Pair<int, float> {A = 0, B = value});
            voiceTrack.RequestedPanEditEnd += value => PlaybackEvents.Trigger(PlaybackEvents.Events.KaraokePan, new PlaybackEvents.Pair<int, float> {A = 1, B = value});

            backingTrack.RequestedSeek += ChangeSeek;
            voiceTrack.RequestedSeek += ChangeSeek;

            // Only the voice row shows a waveform, and both rows start without the recording
            // shadow.
            backingTrack.SetWaveformVisible(false);
            voiceTrack.SetWaveformVisible(true);

            backingTrack.SetWaveformMarkerShadowVisible(false);
            voiceTrack.SetWaveformMarkerShadowVisible(false);

            initialized = true;
        }

        public void SetBackingTrack(int layerIndex, float startOffsetInSeconds, float fillAmount)
        {
            backingTrack.Set(mixer, layerIndex, startOffsetInSeconds, fillAmount);
        }

        public void SetVoiceTrack(int layerIndex, float startOffsetInSeconds, float fillAmount)
        {
            voiceTrack.Set(mixer, layerIndex, startOffsetInSeconds, fillAmount);
        }

        public void ShowOrHideBackingTrack(bool value)
        {
            backingTrack.SetVisible(value);
        }

        // Prepare to record.
        public void ShowRecordingShadow(bool value)
        {
            // Resetting previousIndex makes the next recording pass treat its first bucket as new.
            voiceTrack.SetWaveformMarkerShadowVisible(value);
            previousIndex = -1;
        }

        private void ChangePan(int layerIndex, float value)
        {
            mixer.Layers[layerIndex].Pan = value;

            if (AnyVolumeChanged != null)
            {
                AnyVolumeChanged();
            }
        }

        private void ChangeVolume(int layerIndex, float value)
        {
            mixer.Layers[layerIndex].Volume = value;

            if (AnyVolumeChanged != null)
            {
                AnyVolumeChanged();
            }
        }

        private void LateUpdate()
        {
            if (!initialized)
            {
                return;
            }

            int layers = mixer.Layers.Count;
            // Marker position is layer 0's position over its data length as a 0..1 fraction, or 0
            // when the mixer has no layers.
            float position = layers > 0 ? (float)(mixer.Layers[0].Position / mixer.Layers[0].AudioData.Length) : 0.0f;

            backingTrack.SetMarkerPosition(position);
            voiceTrack.SetMarkerPosition(position);

            backingTrack.SetLevelsIndicator(layers > 0 ? mixer.Layers[0].Peak : 0.0f);

            // While recording, the voice meter shows microphone level instead of layer 1's peak.
            if (checkIfIsRecording())
            {
                // Get current microphone input
                int audioPosition;
                float currentAbs = DalnodexMicrophone.GetCurrentAbs(out audioPosition);

                // Set microphone peak indicator even before the recording starts
                voiceTrack.SetLevelsIndicator(currentAbs);

                // Get time from the microphone sample position
                float time = (float)audioPosition / (float)DalnodexMicrophone.Frequency;

                // Correct start time
                time -= getWarmupDuration();

                // Readings taken before the warm-up has elapsed add nothing to the waveform.
                if (time < 0.0f)
                {
                    return;
                }

                // Calculate time position
                float timePosition = time / mixer.Layers[0].AudioData.Duration;

                // Calculate index
                int index = Mathf.FloorToInt(timePosition * voiceTrack.GetMaxCount());

                // Example: sample position 96000 at 48000 Hz gives 2 s; minus a 0.5 s warm-up that
                // is 1.5 s; over a 60 s track that is 0.025, and with 400 waveform slots the
                // bucket index is 10.
                if (currentAbs > max)
                {
                    max = currentAbs;
                }

                // On entering a new bucket, the peak gathered so far is appended and then reset.
                // Entering bucket 0 only resets and appends nothing.
                if (index != previousIndex)
                {
                    previousIndex = index;

                    if (index > 0)
                    {
                        voiceTrack.AddValue(max);
                    }

                    max = 0.0f;
                }
            }
            else
            {
                // When not recording, the voice meter follows layer 1's peak, or 0 if the mixer
                // has fewer than two layers.
                voiceTrack.SetLevelsIndicator(layers > 1 ? mixer.Layers[1].Peak : 0.0f);
            }
        }
    }
}
