/*
 * Shows one track row: a mixer layer's waveform, playback marker, level meter, and volume and pan
 * knobs. It turns knob and waveform input into events for its owner. Set binds the row to a layer,
 * fills the waveform from that layer's audio and loads the knobs from the layer's settings; until
 * a valid layer is bound, knob input raises nothing. Knob values use a scale of 100 and are
 * divided by 100 before being raised. During recording, waveform data can also be appended one
 * value at a time.
 */
using System;
using Component_Ongaku;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
    public class KaraokeTracksViewItem : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        /// <summary>
        /// Null until Set receives an in-range index; every knob handler checks it so that input on
        /// an unbound row is ignored.
        /// </summary>
        private AudioMixer.Layer layer;
        [SerializeField]
        private LevelsIndicator levelsIndicator;
        [SerializeField]
        private Knob panKnob;
        [SerializeField]
        private Knob volumeKnob;
        [SerializeField]
        private Waveform waveform;
        [SerializeField]
        private RectTransform waveformBounds;
        [SerializeField]
        private GameObject waveformContainer;
        [SerializeField]
        private RectTransform waveformMarker;
        [SerializeField]
        private GameObject waveformMarkerShadow;
        public event Action<float>  RequestedPanChange;
        public event Action<float>  RequestedPanEditEnd;
        public event Action<float>  RequestedSeek;
        public event Action<float>  RequestedVolumeChange;
        public event Action<float>  RequestedVolumeEditEnd;

        public void AddValue(float value)
        {
            waveform.AddCustomData(value);
        }

        public int GetMaxCount()
        {
            return waveform.GetMaxCount();
        }

        /// <summary>
        /// The knob value is divided by 100, so 50 becomes 0.5, matching the factor Set uses when
        /// loading the knobs from the layer.
        /// </summary>
        [UsedImplicitly]
        public void OnPanKnobChanged(float value)
        {
            if (layer == null)
            {
                return;
            }

            if (RequestedPanChange != null)
            {
                RequestedPanChange(value / 100.0f);
            }
        }

        [UsedImplicitly]
        public void OnPanKnobEditEnd(float value)
        {
            if (layer == null)
            {
                return;
            }

            if (RequestedPanEditEnd != null)
            {
                RequestedPanEditEnd(value / 100.0f);
            }
        }

        [UsedImplicitly]
        public void OnVolumeKnobChanged(float value)
        {
            if (layer == null)
            {
                return;
            }

            if (RequestedVolumeChange != null)
            {
                RequestedVolumeChange(value / 100.0f);
            }
        }

        [UsedImplicitly]
        public void OnVolumeKnobEditEnd(float value)
        {
            if (layer == null)
            {
                return;
            }

            if (RequestedVolumeEditEnd != null)
            {
                RequestedVolumeEditEnd(value / 100.0f);
            }
        }

        [UsedImplicitly]
        public void OnWaveformSeek(float t)
        {
            if (RequestedSeek != null)
            {
                RequestedSeek(t);
            }
        }

        /// <summary>
        /// fillAmount is the fraction of waveform slots to fill: 400 slots at 0.5 gives 200 values,
        /// computed from the layer's audio starting at startOffsetInSeconds. Zero slots or an
        /// out-of-range index clears the waveform.
        /// </summary>
        public void Set(AudioMixer mixer, int layerIndex, float startOffsetInSeconds, float fillAmount)
        {
            layer = layerIndex >= 0 && layerIndex < mixer.Layers.Count ? mixer.Layers[layerIndex] : null;

            if (layer != null)
            {
                int max = Mathf.FloorToInt(waveform.GetMaxCount() * fillAmount);

                if (max > 0)
                {
                    float[] values = new float[max];

                    layer.AudioData.CalculateWaveform(values, startOffsetInSeconds);

                    waveform.SetCustomData(values);
                }
                else
                {
                    waveform.ClearCustomData();
                }

                volumeKnob.Value = layer.Volume * 100.0f;
                panKnob.Value = layer.Pan * 100.0f;
            }
            else
            {
                // Unbound rows show defaults: full volume (100) and centred pan (0).
                waveform.ClearCustomData();

                volumeKnob.Value = 100.0f;
                panKnob.Value = 0.0f;
            }

            // The meter and marker are reset on every bind.
            SetLevelsIndicator(0.0f);
            SetMarkerPosition(0.0f);
        }

        public void SetLevelsIndicator(float value)
        {
            levelsIndicator.Value = value;
        }

        public void SetMarkerPosition(float t)
        {
            // Marker width is t times the bounds width, so t = 0.25 in an 800-unit-wide area gives
            // 200.
            waveformMarker.sizeDelta = new Vector2(t * waveformBounds.rect.width, waveformMarker.sizeDelta.y);
        }

        public void SetVisible(bool value)
        {
            // Hiding fades the row out and stops it taking input but leaves its GameObject active,
            // so updates from the owner still apply.
            if (value)
            {
                canvasGroup.alpha = 1.0f;
                canvasGroup.blocksRaycasts = true;
                canvasGroup.interactable = true;
            }
            else
            {
                canvasGroup.alpha = 0.0f;
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
            }
        }

        public void SetWaveformMarkerShadowVisible(bool value)
        {
            waveformMarkerShadow.SetActive(value);
        }

        public void SetWaveformVisible(bool value)
        {
            waveformContainer.SetActive(value);
        }
    }
}
