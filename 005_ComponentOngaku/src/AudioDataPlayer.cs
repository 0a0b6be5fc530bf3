/*
 * MonoBehaviour that hands each audio filter buffer Unity gives it to an AudioMixer, built once at
 * the output sample rate. It raises Processed after each mixed buffer. Until Initialize runs
 * (Start calls it), Mixer is null and buffers pass through unchanged.
 */
using System;
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku{
  [RequireComponent(typeof(AudioSource))]
  public class AudioDataPlayer : MonoBehaviour {
    private bool initialized = false;

    public event Action Processed;

    public AudioMixer Mixer { get; private set; }

    public void Initialize() {
      if (initialized) {
        return;
      }

      Mixer = new AudioMixer(AudioSettings.outputSampleRate);
      initialized = true;
    }

    private void OnAudioFilterRead(float[] data, int channels) {
      if (Mixer == null) {
        return;
      }

      // Only stereo buffers are mixed; any other channel count is logged and left unchanged on
      // every callback.
      if (channels != 2) {
        Debug.Log("Mono output not supported");
        return;
      }

      Mixer.Process(data, true);

      if (Processed != null) {
        Processed();
      }
    }

    private void Start() {
      Initialize();
    }
  }
}
