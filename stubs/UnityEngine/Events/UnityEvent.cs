// Stand-in for Unity's UnityEngine.Events.UnityEvent and UnityEvent<T0>: listeners added at run time, called in order.
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }

		public void RemoveListener(UnityAction call) { calls.Remove(call); }

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
			{
				call();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in calls.ToArray())
			{
				call(arg0);
			}
		}
	}
}
