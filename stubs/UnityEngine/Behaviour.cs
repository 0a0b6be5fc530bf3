// Stand-in for Unity's UnityEngine.Behaviour: the enabled flag with OnEnable/OnDisable.
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		[NonSerialized] internal bool m_Awoken, m_EnabledCalled, m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject != null && m_GameObject.activeInHierarchy) RefreshEnabled();
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed; } }

		internal void Activate()
		{
			if (m_Destroyed) return;
			if (!m_Awoken) { m_Awoken = true; Message("Awake"); }
			RefreshEnabled();
		}
		internal void RefreshEnabled()
		{
			if (m_Destroyed || !m_Awoken) return;
			bool on = m_Enabled && m_GameObject.activeInHierarchy;
			if (on == m_EnabledCalled) return;
			m_EnabledCalled = on;
			Message(on ? "OnEnable" : "OnDisable");
		}
	}
}
