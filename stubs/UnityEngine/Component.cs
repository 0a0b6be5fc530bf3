// Stand-in for Unity's UnityEngine.Component: the owner GameObject, component look-ups and the message calls (by reflection).
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.transform; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }

		/// <summary>
		/// Here OnDisable and OnDestroy run at once even when immediate is false, and only the
		/// removal from the owner's component list waits for PlayerLoop; Unity's Destroy delays the
		/// whole destruction, these calls included, until after the current Update loop.
		/// </summary>
		internal override void DestroyCore(bool immediate)
		{
			if (m_Destroyed) return;
			if (this is Transform && m_GameObject != null && !m_GameObject.m_Destroyed) { Debug.LogError("Destroying the Transform component is not permitted."); return; }
			if (this is Behaviour b && b.m_Awoken && b.m_EnabledCalled) { b.m_EnabledCalled = false; b.Message("OnDisable"); }
			if (this is MonoBehaviour mb) mb.StopAllCoroutines();
			if (this is Behaviour b2 && b2.m_Awoken) b2.Message("OnDestroy");
			m_Destroyed = true;
			PlayerLoop.s_Components.Remove(this);
			if (m_GameObject != null && !m_GameObject.m_Destroyed)
			{
				if (immediate) m_GameObject.m_Components.Remove(this);
				else PlayerLoop.s_PendingRemoval.Add(this);
			}
		}

		static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Messages = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMessage(Type type, string method, int argCount)
		{
			return s_Messages.GetOrAdd((type, method, argCount), key =>
			{
				for (var t = key.Item1; t != null && t != typeof(Component) && t != typeof(ScriptableObject); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == key.Item2 && m.GetParameters().Length == key.Item3 && !m.IsGenericMethodDefinition) return m;
				return null;
			});
		}
		internal static object Call(Object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}
	}
}
