/*
 * Triangle-wave oscillator: Initialize sets frequency and depth and zeroes phase; Advance returns
 * the current value, then moves phase on.
 */
namespace Component_SongPlayer
{
    public class LFO
    {
        private float depth;
        private float frequency;
        private float phase;

        public LFO()
        {
        }

        public float Advance(float increment)
        {
            // Swings over [-depth, depth]: phase*frequency of 0 gives -depth, 0.5 gives +depth.
            float value =
                (MathHelper.Abs(2.0f * ((phase * frequency) - MathHelper.Floor((phase * frequency) + 0.5f))) *
                 depth * 2.0f) - depth;

            phase += increment;

            return value;
        }

        public void Initialize(float frequency, float depth)
        {
            this.frequency = frequency;
            this.depth = depth;
            this.phase = 0.0f;
        }
    }
}
