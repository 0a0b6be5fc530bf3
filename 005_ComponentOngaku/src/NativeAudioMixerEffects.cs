/*
 * P/Invoke bindings to the native AudioMixerEffects library, with public Run wrappers that the
 * effect classes call. Equalizer and reverb each have initialize, process and reset functions
 * keyed by an int slot. IsInitialized is a managed flag only: RunInitialize sets it without
 * calling native code, and RunRelease calls Release and then clears it.
 */
using System.Runtime.InteropServices;

namespace Component_Ongaku {
  public class NativeAudioMixerEffects {
    /// <summary>
    /// The calling convention and the order and types of parameters must match the native exports
    /// exactly, since arguments are passed by position.
    /// </summary>
    [DllImport("AudioMixerEffects", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void EqualizerInitialize(
      int slot, float masterGain,
      float sampleRate,
      float lowCutoff, float lowGain, float lowQ,
      float midCutoff, float midGain, float midQ,
      float highCutoff, float highGain, float highQ
    );

    [DllImport("AudioMixerEffects", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void EqualizerProcess(
      int slot, float[] input, float[] output, int length, int channels
    );

    [DllImport("AudioMixerEffects", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void EqualizerReset(int slot);

    /// <summary>
    /// Reverb takes the sample rate as an int in second place, while the equalizer takes it as a
    /// float after masterGain.
    /// </summary>
    [DllImport("AudioMixerEffects", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void ReverbInitialize(
      int slot, int sr,
      float cuthi, float cutlo, float decay, float diffusion,
      float gain, float resonance, float stereo, float time, float wet
    );

    [DllImport("AudioMixerEffects", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void ReverbProcess(
      int slot, float[] input, float[] output, int length, int channels
    );

    [DllImport("AudioMixerEffects", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void ReverbReset(int slot);

    [DllImport("AudioMixerEffects", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    private static extern void Release();

    /// <summary>
    /// Reflects only calls to RunInitialize and RunRelease, not any state inside the native
    /// library.
    /// </summary>
    public static bool IsInitialized { get; private set; }

    public static void RunInitialize() {
      // No native call happens here; the first effect to call Process sets this flag.
      IsInitialized = true;
    }

    public static void RunRelease() {
      Release();
      // Once cleared, the next effect Process call sets it again through RunInitialize.
      IsInitialized = false;
    }

    public static void RunReverbInitialize(
      int slot, int samplerate, float cuthi, float cutlo,
      float decay, float diffusion, float gain,
      float resonance, float stereo, float time, float wet
    ) {
      ReverbInitialize(slot, samplerate, cuthi, cutlo, decay, diffusion, gain, resonance, stereo, time, wet);
    }

    /// <summary>
    /// Length is the total number of interleaved floats; the effects pass input.Length.
    /// </summary>
    public static void RunReverbProcess(
      int slot, float[] input, float[] output, int length, int channels
    ) {
      ReverbProcess(slot, input, output, length, channels);
    }

    public static void RunReverbReset(int slot) {
      ReverbReset(slot);
    }

    public static void RunEqualizerInitialize(
      int slot,
      float masterGain, float sampleRate,
      float lowCutoff, float lowGain, float lowQ,
      float midCutoff, float midGain, float midQ,
      float highCutoff, float highGain, float highQ
    ) {
      // masterGain goes before sampleRate, matching the extern's order.
      EqualizerInitialize(slot, masterGain, sampleRate,
        lowCutoff, lowGain, lowQ,
        midCutoff, midGain, midQ,
        highCutoff, highGain, highQ
      );
    }

    public static void RunEqualizerProcess(
      int slot,
      float[] input, float[] output, int length, int channels
    ) {
      EqualizerProcess(slot, input, output, length, channels);
    }

    public static void RunEqualizerReset(int slot) {
      EqualizerReset(slot);
    }
  }
}
