// Stand-in for Unity's UnityEngine.Animation (legacy): states by name, each with a clip whose length and events tests may set;
// Play sends the clip's events as it plays (nothing is animated).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		[System.NonSerialized] internal ClipPlayback m_Playback;

		public AnimationClip clip { get; set; }

		/// <summary>
		/// An unknown name makes a new state with an empty clip of that name here, where Unity
		/// gives null.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				if (!m_States.TryGetValue(name, out var s)) m_States[name] = s = new AnimationState { clip = new AnimationClip { name = name } };
				return s;
			}
		}
		public bool Play() { return clip != null && Play(clip.name); }
		/// <summary>
		/// Always returns true here, even for a name with no clip, where Unity returns false.
		/// </summary>
		public bool Play(string animation) { m_Playback = new ClipPlayback(this[animation].clip); return true; }
	}

	public class AnimationState
	{
		public AnimationClip clip { get; set; }
		public float speed { get; set; } = 1f;
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length { get; set; }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	internal sealed class ClipPlayback
	{
		internal readonly AnimationClip m_Clip;
		readonly AnimationEvent[] m_Events;
		readonly float m_Start = Time.time;
		readonly int m_Frame = Time.s_FrameCount;
		int m_Next;

		internal ClipPlayback(AnimationClip clip)
		{
			m_Clip = clip;
			m_Events = clip.events;
			System.Array.Sort(m_Events, (a, b) => a.time.CompareTo(b.time));
		}

		internal void Tick(GameObject go)
		{
			if (Time.s_FrameCount <= m_Frame) return;
			while (m_Next < m_Events.Length && Time.time - m_Start >= m_Events[m_Next].time) Send(go, m_Events[m_Next++]);
		}

		static void Send(GameObject go, AnimationEvent e)
		{
			bool received = false;
			foreach (var c in go.GetComponents<MonoBehaviour>())
			{
				var m = Component.FindMessage(c.GetType(), e.functionName, 0);
				if (m == null) continue;
				received = true;
				Component.Call(c, m, null);
			}
			if (!received) Debug.LogError("'" + go.name + "' AnimationEvent '" + e.functionName + "' has no receiver!");
		}
	}
}
