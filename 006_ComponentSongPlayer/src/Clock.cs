/*
 * Turns elapsed audio into tempo-driven ticks. Each audio buffer's frame count is added to a
 * running counter. For every whole tick's worth of frames in the counter, the Tick event fires
 * with an offset in frames. Tempo, Speed and TicksPerBeat are read again on every buffer, so
 * changes to them apply from the next buffer.
 */
namespace Component_SongPlayer {
    public class Clock : AudioNode {
        public delegate void TickFunction(int offset);

        public event TickFunction Tick;

        public bool IsPaused;

	    public float Speed = 1.0f;
        public int Tempo = 120;
        public int TicksPerBeat = 2;

	    /// <summary>
	    /// The product is truncated toward zero, so Tempo 120 at Speed 1.5 gives 180, and at Speed
	    /// 0.3 gives 36.
	    /// </summary>
	    int ModifiedTempo {
	        get { return (int) (Tempo * Speed); }
	    }

        /// <summary>
        /// Holds frames that have not yet been used up by ticks, so fractional remainders carry
        /// over into the next buffer.
        /// </summary>
        double counter;
        double samplesPerTick;

        public Clock(AudioEngine engine) {
            engine.Insert(0, this);
        }

        public override void Process(float[] data, int channels, int sampleRate) {
            if (IsPaused)
                return;

            // Interleaved samples divided by channels gives frames, so 2048 stereo samples add
            // 1024.
            counter += (double) data.Length / channels;

            samplesPerTick = CalculateSamplesPerTick(sampleRate, ModifiedTempo, TicksPerBeat);
            int tickDelta = (int) samplesPerTick;
            int offset = 0;

            // At 44100 Hz, tempo 120 and 2 ticks per beat, samplesPerTick is 11025, so a tick
            // fires about every 11 buffers of 1024 frames. The test is strict, so a counter
            // exactly equal to samplesPerTick waits for the next buffer.
            while (counter > samplesPerTick) {
                if (Tick != null)
                    Tick(offset);

                offset += tickDelta;
                counter -= samplesPerTick;
            }
        }

        public override void ProcessPcm(short[] data, int dataLength, int dataOffset, int dataCount, int channels, int sampleRate) {
            if (IsPaused)
                return;

            counter += (double) dataCount / channels;

            samplesPerTick = CalculateSamplesPerTick(sampleRate, ModifiedTempo, TicksPerBeat);
            int tickDelta = (int) samplesPerTick;
            int offset = 0;

            while (counter > samplesPerTick) {
                if (Tick != null)
                    Tick(offset);

                offset += tickDelta;
                counter -= samplesPerTick;
            }
        }

        /// <summary>
        /// Only clears the accumulated frames, so the next tick comes a full tick period after the
        /// next buffers arrive.
        /// </summary>
        public void Reset() {
            counter = 0;
        }

        static double CalculateSamplesPerTick(int sampleRate, int beatsPerMinute, int ticksPerBeat) {
            double secondsPerTick = CalculateSecondsPerTick(beatsPerMinute, ticksPerBeat);
            return sampleRate * secondsPerTick;
        }

        static double CalculateSecondsPerTick(int beatsPerMinute, int ticksPerBeat) {
            float bps = beatsPerMinute / 60.0f; // 120 bpm = 2 br/s
            float tps = ticksPerBeat * bps; // 960 t/b * 2 b/s = 1920 t/s
            float ts = 1.0f / tps; // 1 s/(1920 t) = 0.00052 s/t
            return ts;
        }
    }
}
