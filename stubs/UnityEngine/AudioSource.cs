// Stand-in for Unity's UnityEngine.AudioSource: its settings and play state (no device).
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_PlayStart;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public bool spatialize { get; set; }
		public bool spatializePostEffects { get; set; }
		public float spatialBlend { get; set; }
		public float reverbZoneMix { get; set; } = 1f;
		public float dopplerLevel { get; set; } = 1f;
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		/// <summary>
		/// With no clip this stays true after Play until Stop, unlike Unity.
		/// </summary>
		public bool isPlaying { get { return m_Playing && (loop || clip == null || Time.time - m_PlayStart < clip.length / Mathf.Max(0.0001f, Mathf.Abs(pitch))); } }

		public void Play() { m_Playing = true; m_PlayStart = Time.time; }
		/// <summary>
		/// Does nothing here, where Unity plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_Playing = false; }
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
}
