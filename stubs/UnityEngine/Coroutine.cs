// Stand-in for Unity's UnityEngine.Coroutine: a stack of enumerators that PlayerLoop steps each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		float m_WaitUntil;
		int m_WaitFrame;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner; m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal void Stop() { m_Done = true; m_Stack.Clear(); }

		bool Ready(PlayerLoop.Phase phase)
		{
			if (m_Wait is WaitForEndOfFrame) return phase == PlayerLoop.Phase.EndOfFrame;
			if (phase != PlayerLoop.Phase.Update || Time.s_FrameCount <= m_WaitFrame) return false;
			switch (m_Wait)
			{
				case WaitForSeconds _: return Time.time >= m_WaitUntil;
				case Coroutine c: return c.m_Done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return true;
			}
		}

		internal void Step(PlayerLoop.Phase phase)
		{
			if (m_Done) return;
			if (phase != PlayerLoop.Phase.Start && !Ready(phase)) return;
			while (m_Stack.Count > 0)
			{
				var top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(); return; }
				if (m_Done) return;
				if (!more) { m_Stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
				m_Wait = y;
				m_WaitFrame = Time.s_FrameCount;
				if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
				return;
			}
			Finish();
		}

		void Finish() { m_Done = true; m_Owner?.m_Coroutines.Remove(this); }
	}
}
