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
			so.Created();
			return so;
		}
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				foreach (var t in asm.GetTypes())
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			return null;
		}
		internal void Created() { Send("Awake"); Send("OnEnable"); }
		internal override void DestroyCore(bool immediate) { if (m_Destroyed) return; Send("OnDisable"); Send("OnDestroy"); base.DestroyCore(immediate); }
		void Send(string message)
		{
			var m = Component.FindMessage(GetType(), message, 0);
			if (m != null) Component.Call(this, m, null);
		}
	}
}
