/*
 * Effect stage contract: Process reads input and writes output; Reset clears state.
 */
namespace Component_Ongaku {
    public interface IAudioMixerEffect {
        bool Bypass { get; }

        IAudioMixerEffect Clone();

        void Process(float[] input, float[] output);

        void Reset();
    }
}
