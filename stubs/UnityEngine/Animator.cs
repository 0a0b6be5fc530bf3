// Stand-in for Unity's UnityEngine.Animator: remembers the state asked for and the parameters set; when its controller has a clip
// named like the state, the clip's events are sent as the clip plays (nothing is animated).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		string m_State = "";
		[System.NonSerialized] internal ClipPlayback m_Playback;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void Play(string stateName)
		{
			m_State = stateName ?? "";
			var clip = runtimeAnimatorController?.animationClips?.FirstOrDefault(c => c != null && c.name == m_State);
			m_Playback = clip == null ? null : new ClipPlayback(clip);
		}
		public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State, m_Playback?.m_Clip.length ?? 0f); }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		readonly string m_Name;
		readonly float m_Length;

		internal AnimatorStateInfo(string name, float length) { m_Name = name; m_Length = length; }

		public bool IsName(string name) { return m_Name == name || (m_Name != null && m_Name.EndsWith("." + name)); }
		public float length { get { return m_Length; } }
	}
}
