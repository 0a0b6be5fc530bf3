/*
 * Reverb effect that runs in native code, with the same flow as the equalizer. Process sets the
 * native initialized flag if needed, resends the nine parameters when dirty, then processes the
 * buffer as interleaved stereo.
 */
using System;
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku {
  [CreateAssetMenu(menuName = "Ongaku/Effects/FastReverb")]
  public class FastReverbEffect : AudioMixerEffect {
    public ReverbParameters parameters = new ReverbParameters();
    /// <summary>
    /// Not serialized, so an asset loaded from disk always uses slot 0; only Clone sets another
    /// value.
    /// </summary>
    [NonSerialized]
    private int slot = 0;

    public override IAudioMixerEffect Clone() {
      var clone = CreateInstance<FastReverbEffect>();
      clone.parameters.CopyFrom(parameters);
      clone.samplerate = samplerate;
      clone.dirty = true;
      // Every clone uses slot 1, so all clones share that slot number in their native calls.
      clone.slot = 1;
      return clone;
    }

    public override void Process(float[] input, float[] output) {
      if (!NativeAudioMixerEffects.IsInitialized) {
        NativeAudioMixerEffects.RunInitialize();
      }

      if (!NativeAudioMixerEffects.IsInitialized) { return; }

      // Parameter edits take effect only after MakeDirty; the values are passed in the order
      // ReverbInitialize declares them.
      if (dirty) {
        NativeAudioMixerEffects.RunReverbInitialize(slot, samplerate,
          parameters.P_CUTHI,
          parameters.P_CUTLO,
          parameters.P_DECAY,
          parameters.P_DIFFUSION,
          parameters.P_GAIN,
          parameters.P_RESONANCE,
          parameters.P_STEREO,
          parameters.P_TIME,
          parameters.P_WET);
        dirty = false;
      }

      // Length covers the whole interleaved buffer, and channels is fixed at 2.
      NativeAudioMixerEffects.RunReverbProcess(slot, input, output, input.Length, 2);
    }

    public override void Reset() {
      NativeAudioMixerEffects.RunReverbReset(slot);
    }
  }
}
