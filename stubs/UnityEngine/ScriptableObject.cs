// Stand-in for Unity's UnityEngine.ScriptableObject: CreateInstance runs Awake and OnEnable.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Message("Awake");
			so.Message("OnEnable");
			return so;
		}
		/// <summary>
		/// Destroy runs OnDestroy now; Unity defers it.
		/// </summary>
		internal override void DestroyCore(bool immediate) { if (m_Destroyed) return; Message("OnDisable"); Message("OnDestroy"); base.DestroyCore(immediate); }
	}
}
