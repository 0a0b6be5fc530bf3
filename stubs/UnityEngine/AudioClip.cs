// Stand-in for Unity's UnityEngine.AudioClip: interleaved float samples in memory.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float[] m_Data = new float[0];
		int m_Channels = 1, m_Frequency = 44100, m_Samples;
		AudioDataLoadState m_State = AudioDataLoadState.Loaded;

		/// <summary>
		/// The stream flag is ignored, and the samples are always held in one array in memory.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency, m_Data = new float[lengthSamples * channels] };
		}

		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
		public float length { get { return m_Frequency == 0 ? 0f : (float)m_Samples / m_Frequency; } }
		public AudioDataLoadState loadState { get { return m_State; } }

		public bool LoadAudioData() { m_State = AudioDataLoadState.Loaded; return true; }
		public bool UnloadAudioData() { m_State = AudioDataLoadState.Unloaded; return true; }

		public bool GetData(float[] data, int offsetSamples)
		{
			if (m_State != AudioDataLoadState.Loaded) return false;
			int start = offsetSamples * m_Channels, n = Math.Min(data.Length, Math.Max(0, m_Data.Length - start));
			if (n > 0) Array.Copy(m_Data, start, data, 0, n);
			return true;
		}
		public bool SetData(float[] data, int offsetSamples)
		{
			int start = offsetSamples * m_Channels, n = Math.Min(data.Length, Math.Max(0, m_Data.Length - start));
			if (n > 0) Array.Copy(data, 0, m_Data, start, n);
			return true;
		}
	}

	public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
}
