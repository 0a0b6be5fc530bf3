// Stand-in for Unity's UnityEngine.Events.UnityEventBase: the runtime listener list (no persistent, Inspector-set calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> m_Calls;

		internal List<Delegate> calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		public void RemoveAllListeners()
		{
			calls.Clear();
		}
	}
}
