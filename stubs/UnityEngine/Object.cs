// Stand-in for Unity's UnityEngine.Object: names, fake-null after Destroy, Instantiate as a deep copy, a registry of live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] static int s_NextId;
		[NonSerialized] int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextId);
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
		public override int GetHashCode() { return m_InstanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object a, Object b) { if (ReferenceEquals(a, b)) return true; bool an = IsNull(a), bn = IsNull(b); if (an || bn) return an && bn; return false; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) obj.DestroyCore(false); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyCore(true); }
		/// <summary>
		/// For types that keep this base, the object compares equal to null right after Destroy;
		/// Unity defers Destroy until after the current frame's update loop.
		/// </summary>
		internal virtual void DestroyCore(bool immediate) { m_Destroyed = true; }
		internal object Message(string method, params object[] args)
		{
			var m = Component.FindMessage(GetType(), method, args.Length);
			return m == null ? null : Component.Call(this, m, args);
		}
		/// <summary>
		/// Does nothing here; Unity keeps the target alive through scene loads, which this stub
		/// never performs.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in GameObject.s_All.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Instantiate((Object)original, parent, instantiateInWorldSpace); }
		static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Clone(original, parent, instantiateInWorldSpace);
		}
	}
}
