/*
 * Equalizer effect that runs in native code. Process sets the native initialized flag if needed
 * and resends all parameters for its slot when dirty. It then filters the buffer as interleaved
 * stereo.
 */
using Component_SongPlayer;
using UnityEngine;

namespace Component_Ongaku {
  [CreateAssetMenu(menuName = "Ongaku/Effects/FastEqualizer")]
  public class FastEqualizerEffect : AudioMixerEffect {
    /// <summary>
    /// Passed to every native call, selecting which equalizer the native side configures, runs and
    /// resets.
    /// </summary>
    public int slot = 0;
    public EqualizerParams parameters = new EqualizerParams();

    public override IAudioMixerEffect Clone() {
      var clone = CreateInstance<FastEqualizerEffect>();
      clone.parameters.CopyFrom(parameters);
      clone.samplerate = samplerate;
      clone.dirty = true;
      // A clone takes slot + 2: slot 0 gives a clone at 2, and cloning that clone gives 4.
      clone.slot = slot + 2;
      return clone;
    }

    public override void Process(float[] input, float[] output) {
      if (!NativeAudioMixerEffects.IsInitialized) {
        NativeAudioMixerEffects.RunInitialize();
      }

      // If the flag is still not set, output is left as it was.
      if (!NativeAudioMixerEffects.IsInitialized) { return; }

      // Parameter edits reach the native side only after MakeDirty; a new instance starts dirty,
      // so its first Process always sends them.
      if (dirty) {
        NativeAudioMixerEffects.RunEqualizerInitialize(slot,
          parameters.masterGain, samplerate,
          parameters.lowCutoff, parameters.lowGain, parameters.lowQ,
          parameters.midCutoff, parameters.midGain, parameters.midQ,
          parameters.highCutoff, parameters.highGain, parameters.highQ
        );
        dirty = false;
      }

      // Length is the whole interleaved buffer, and the channel count is fixed at 2 whatever the
      // output layout.
      NativeAudioMixerEffects.RunEqualizerProcess(slot, input, output, input.Length, 2);
    }

    public override void Reset() {
      NativeAudioMixerEffects.RunEqualizerReset(slot);
    }
  }
}
