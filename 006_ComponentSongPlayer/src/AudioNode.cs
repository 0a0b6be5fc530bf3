/*
 * Base for nodes the engine calls per buffer, in float or 16-bit form; IsActive starts true.
 */
namespace Component_SongPlayer
{
    public abstract class AudioNode
    {
        public bool IsActive { get; set; } = true;

        public abstract void Process(float[] data, int channels, int sampleRate);

        public abstract void ProcessPcm(short[] data, int dataLength, int dataOffset, int dataCount, int channels,
            int sampleRate);
    }
}
