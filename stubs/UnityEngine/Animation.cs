// Stand-in for Unity's UnityEngine.Animation (legacy): states by name, each with a clip whose length tests may set (no animation runs).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				if (!m_States.TryGetValue(name, out var s)) m_States[name] = s = new AnimationState { clip = new AnimationClip { name = name } };
				return s;
			}
		}
		public bool Play() { return clip != null; }
		public bool Play(string animation) { return this[animation] != null; }
	}

	public class AnimationState
	{
		public AnimationClip clip { get; set; }
		public float speed { get; set; } = 1f;
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
	}
}
