/*
 * Pairs a value with an inclusive span of ticks, which MidiSong uses to record which tempo, time
 * signature or key signature applies where.
 */
namespace Component_MusicView.Songs
{
    public class LongRange<T>
    {
        #region Public fields

        public T Data;
        public long Min;
        public long Max = -1;

        #endregion

        #region Ctor

        public LongRange(T data, long min, long max)
        {
            Data = data;
            Min = min;
            Max = max;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Both ends are inclusive, so Min 0 and Max 959 contain 959 but not 960.
        /// </summary>
        public bool Contains(long value)
        {
            return Min <= value && Max >= value;
        }
        
        public override string ToString()
        {
            return string.Format("Data: {0}, Min: {1}, Max: {2}", Data, Min, Max);
        }
        #endregion
    }
}
