// Stand-in for Unity's UnityEngine.Animator: remembers the state asked for and the parameters set (no animation runs).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		string m_State = "";

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName ?? ""; }
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }
		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public bool GetBool(string name) { return m_Parameters.TryGetValue(name, out var v) && v is bool b && b; }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public float GetFloat(string name) { return m_Parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
		public int GetInteger(string name) { return m_Parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(name); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State); }
		public void Rebind() { m_State = ""; }
		public static int StringToHash(string name) { unchecked { int h = 0; foreach (var c in name) h = h * 31 + c; return h; } }
		public void Update(float deltaTime) { }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
	}

	public struct AnimatorStateInfo
	{
		readonly string m_Name;

		internal AnimatorStateInfo(string name) { m_Name = name; }

		public bool IsName(string name) { return m_Name == name || (m_Name != null && m_Name.EndsWith("." + name)); }
		public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
		public float length { get { return 0f; } }
		public float normalizedTime { get { return 1f; } }
		public float speed { get { return 1f; } }
		public bool loop { get { return false; } }
	}
}
