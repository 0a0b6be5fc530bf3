// Stand-in for Unity's UnityEngine.AudioSettings: the output rate and buffer size that PlayerLoop feeds OnAudioFilterRead with (no device).
namespace UnityEngine
{
	public sealed class AudioSettings
	{
		static AudioConfiguration s_Config = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000 };

		public static int outputSampleRate { get { return s_Config.sampleRate; } set { s_Config.sampleRate = value; } }
		public static AudioSpeakerMode speakerMode { get { return s_Config.speakerMode; } }
		public static AudioConfiguration GetConfiguration() { return s_Config; }
		/// <summary>
		/// Only stores the settings, where Unity restarts its audio output with them.
		/// </summary>
		public static bool Reset(AudioConfiguration config) { s_Config = config; return true; }
	}

	public struct AudioConfiguration
	{
		public AudioSpeakerMode speakerMode;
		public int dspBufferSize;
		public int sampleRate;
	}

	public enum AudioSpeakerMode { Raw = 0, Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }
}
