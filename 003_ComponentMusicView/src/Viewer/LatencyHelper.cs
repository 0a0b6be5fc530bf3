namespace Component_MusicView.Viewer {
    /// <summary>
    ///  Calculates the latency of user instruments by
    ///  storing a buffer of values and returning the oldest
    /// </summary>
    public class LatencyHelper {
        readonly float[] values;
        readonly int count;
        /// <summary>
        /// bufferCount must be at least 1, or Add, Get and Latest index outside the array.
        /// </summary>
        public LatencyHelper(int bufferCount) {
            values = new float[bufferCount];
            count = bufferCount;
        }

        /// <summary>
        /// Every call shifts the whole buffer by one, dropping the oldest value.
        /// </summary>
        public void Add(float value) {
            //Push to stack
            for (var i = 0; i < count - 1; i++) {
                values[i] = values[i + 1];
            }
            values[count - 1] = value;
        }

        /// <summary>
        /// This returns the value added bufferCount calls ago, or 0 until the buffer has filled,
        /// unless Set was called.
        /// </summary>
        public float Get() {
            return values[0];
        }

        public float Latest() {
            return values[count - 1];
        }

        public void Set(float value) {
            for (var i = 0; i < count; i++) {
                values[i] = value;
            }
        }
    }
}
