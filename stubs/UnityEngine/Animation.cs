// Stand-in for Unity's UnityEngine.Animation (legacy): clips by name and a play flag (no animation runs).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		string m_Playing;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				if (!m_States.TryGetValue(name, out var s)) m_States[name] = s = new AnimationState { name = name, clip = new AnimationClip { name = name } };
				return s;
			}
		}
		public void AddClip(AnimationClip clip, string newName) { m_States[newName] = new AnimationState { name = newName, clip = clip }; }
		public int GetClipCount() { return m_States.Count; }
		public bool isPlaying { get { return m_Playing != null && Time.time < m_PlayStart + this[m_Playing].length / Mathf.Max(0.0001f, Mathf.Abs(this[m_Playing].speed)); } }
		float m_PlayStart;
		public bool IsPlaying(string name) { return m_Playing == name && isPlaying; }
		public bool Play() { return clip != null ? Play(clip.name) : false; }
		public bool Play(string animation) { this[animation].enabled = true; m_Playing = animation; m_PlayStart = Time.time; return true; }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string animation, PlayMode mode) { return Play(animation); }
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void Stop() { m_Playing = null; }
		public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
		public void Rewind() { m_PlayStart = Time.time; }
		public void Sample() { }
		public IEnumerator GetEnumerator() { return m_States.Values.GetEnumerator(); }
	}

	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public bool legacy { get; set; } = true;
		public WrapMode wrapMode { get; set; }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
}
