// Stand-in for Unity's UnityEngine.Microphone: no device, unless UNITY_MICROPHONE names one; that device records silence
// at the rate of the game clock.
using System;

namespace UnityEngine
{
	public sealed class Microphone
	{
		static AudioClip s_Clip;
		static float s_Start;
		static bool s_Loop;

		static string Device { get { var d = Environment.GetEnvironmentVariable("UNITY_MICROPHONE"); return string.IsNullOrEmpty(d) ? null : d; } }
		public static string[] devices { get { return Device == null ? new string[0] : new[] { Device }; } }

		/// <summary>
		/// deviceName is ignored here and in End, IsRecording and GetPosition; Unity records from
		/// the named device, or from the default one when the name is null or empty.
		/// </summary>
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			if (Device == null) { Debug.LogError("Starting microphone failed. No microphone devices found"); return null; }
			s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			s_Start = Time.time;
			s_Loop = loop;
			return s_Clip;
		}
		public static void End(string deviceName) { s_Clip = null; }
		public static bool IsRecording(string deviceName) { return s_Clip != null && (s_Loop || Elapsed < s_Clip.samples); }
		public static int GetPosition(string deviceName)
		{
			if (s_Clip == null || s_Clip.samples == 0) return 0;
			return s_Loop ? (int)(Elapsed % s_Clip.samples) : (int)Math.Min(Elapsed, s_Clip.samples);
		}
		static long Elapsed { get { return (long)((Time.time - s_Start) * s_Clip.frequency); } }
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
	}
}
