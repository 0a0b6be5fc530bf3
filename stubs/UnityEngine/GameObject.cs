// Stand-in for Unity's UnityEngine.GameObject: components, active state (Awake/OnEnable/OnDisable through the hierarchy), look-ups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_All = new List<GameObject>();
		[NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_ActiveCache;
		bool m_ActiveSelf = true;

		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			s_All.Add(this);
			m_Transform = new Transform();
			Attach(m_Transform);
			m_ActiveCache = true;
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool bare) { this.name = name; s_All.Add(this); }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { return m_ActiveSelf && (m_Transform?.parent == null || m_Transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			RefreshActive();
		}

		internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }

		internal void RefreshActive()
		{
			if (m_Destroyed) return;
			bool now = activeInHierarchy;
			if (now != m_ActiveCache)
			{
				m_ActiveCache = now;
				foreach (var c in m_Components.ToArray())
					if (c is Behaviour b)
					{
						if (now) b.Activate();
						else { (b as MonoBehaviour)?.StopAllCoroutines(); b.RefreshEnabled(); }
					}
			}
			if (m_Transform != null) foreach (var child in m_Transform.m_Children.ToArray()) child.gameObject.RefreshActive();
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			PlayerLoop.s_Components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) { Debug.LogError("AddComponent with type " + componentType + " failed"); return null; }
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var r in req.m_Types)
					if (r != componentType && GetComponent(r) == null) AddComponent(r);
			if (NeedsRect(componentType) && !(m_Transform is RectTransform)) SwapToRectTransform();
			if (componentType == typeof(RectTransform)) return m_Transform;
			if (componentType == typeof(Transform)) return m_Transform;
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (c is Behaviour b && activeInHierarchy) b.Activate();
			return c;
		}

		static bool NeedsRect(Type t) { return t == typeof(RectTransform) || t == typeof(Canvas) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(t); }

		void SwapToRectTransform()
		{
			var old = m_Transform;
			var rt = new RectTransform();
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			rt.m_Children.AddRange(old.m_Children);
			foreach (var ch in old.m_Children) ch.m_Parent = rt;
			rt.m_LocalRotation = old.m_LocalRotation;
			rt.m_LocalScale = old.m_LocalScale;
			rt.m_GameObject = this;
			rt.localPosition = old.localPosition;
			int i = m_Components.IndexOf(old);
			m_Components[i] = rt;
			PlayerLoop.s_Components.Remove(old);
			PlayerLoop.s_Components.Add(rt);
			old.m_Destroyed = true;
			m_Transform = rt;
		}

		IEnumerable<Component> Live { get { return m_Components.Where(c => !c.m_Destroyed); } }

		public T GetComponent<T>() { foreach (var c in Live) if (c is T t) return t; return default(T); }
		public Component GetComponent(Type type) { return Live.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return Live.OfType<T>().ToArray(); }

		IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in m_Transform.m_Children.ToArray())
				foreach (var g in child.gameObject.Descendants(includeInactive)) yield return g;
		}
		IEnumerable<GameObject> Ancestors()
		{
			for (var t = m_Transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) yield return t.gameObject;
		}

		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray(); }
		public Component GetComponentInParent(Type type) { return Ancestors().SelectMany(g => g.Live.Where(type.IsInstanceOfType)).FirstOrDefault(); }

		/// <summary>
		/// When no component has the method nothing happens here; Unity's SendMessage, whose
		/// default options require a receiver, logs an error in that case.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (var c in Live.ToArray())
			{
				var m = Component.FindMessage(c.GetType(), methodName, value == null ? 0 : 1) ?? Component.FindMessage(c.GetType(), methodName, value == null ? 1 : 0);
				if (m != null) Component.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
		}

		/// <summary>
		/// With immediate false, children and components still get OnDisable and OnDestroy now and
		/// are marked destroyed, and only the Transform's detach waits for PlayerLoop; Unity defers
		/// all of it until after the current Update loop.
		/// </summary>
		internal override void DestroyCore(bool immediate)
		{
			if (m_Destroyed) return;
			foreach (var child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyCore(immediate);
			foreach (var c in m_Components.ToArray()) if (!(c is Transform)) c.DestroyCore(true);
			m_Destroyed = true;
			m_Transform.m_Destroyed = true;
			PlayerLoop.s_Components.Remove(m_Transform);
			s_All.Remove(this);
			if (immediate) m_Transform.Detach();
			else PlayerLoop.s_PendingRemoval.Add(m_Transform);
		}
	}
}
