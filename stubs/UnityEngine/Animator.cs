// Stand-in for Unity's UnityEngine.Animator: remembers the state asked for and the parameters set (no animation runs).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		string m_State = "";

		public void Play(string stateName) { m_State = stateName ?? ""; }
		public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State); }
	}

	public struct AnimatorStateInfo
	{
		readonly string m_Name;

		internal AnimatorStateInfo(string name) { m_Name = name; }

		public bool IsName(string name) { return m_Name == name || (m_Name != null && m_Name.EndsWith("." + name)); }
		public float length { get { return 0f; } }
	}
}
