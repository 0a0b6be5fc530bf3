/*
 * Chains audio nodes over one shared buffer: each Process or ProcessPcm call hands the same array,
 * with the engine's channel count and rate, to every node in list order.
 */
using System.Collections.Generic;

namespace Component_SongPlayer
{
    /// <summary>
    /// Runs its nodes in order over each buffer; nodes add into the data, nothing clears it.
    /// </summary>
    public class AudioEngine
    {
        public readonly int Channels;
        public readonly int SampleRate;
        private readonly List<AudioNode> nodes = new List<AudioNode>();

        public AudioEngine(int sampleRate, int channels)
        {
            SampleRate = sampleRate;
            Channels = channels;
        }

        public void Add(AudioNode node)
        {
            nodes.Add(node);
        }

        /// <summary>
        /// Insert places a node earlier in the chain, so it sees the buffer before the nodes that
        /// follow it.
        /// </summary>
        public void Insert(int index, AudioNode node)
        {
            nodes.Insert(index, node);
        }

        public void Process(float[] data)
        {
            for (var i = 0; i < nodes.Count; i++)
            {
                // The engine does not read IsActive, so every node is called whether it is active
                // or not.
                nodes[i].Process(data, Channels, SampleRate);
            }
        }

        public void ProcessPcm(short[] data, int dataLength, int offset, int count)
        {
            for (var i = 0; i < nodes.Count; i++)
            {
                nodes[i].ProcessPcm(data, dataLength, offset, count, Channels, SampleRate);
            }
        }
    }
}
