// The engine's part at run time (Unity's player loop, headless): frames with Start/Update/coroutines/LateUpdate,
// the audio filter callback, and a thread-safe queue of actions run on the main thread.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal enum Phase { Start, Update, EndOfFrame }

		internal static readonly List<Component> s_Components = new List<Component>();
		internal static readonly List<Component> s_PendingRemoval = new List<Component>();
		static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
		static int s_PendingIO;
		static double s_AudioCarry;
		static float s_FixedCarry;
		const float FixedDeltaTime = 0.02f;

		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; internal set; }

		public static void Post(Action a) { s_Posted.Enqueue(a); }
		public static Task TrackIO(Task task)
		{
			Interlocked.Increment(ref s_PendingIO);
			task.ContinueWith(_ => Interlocked.Decrement(ref s_PendingIO), TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		static IEnumerable<MonoBehaviour> Behaviours { get { return s_Components.OfType<MonoBehaviour>().ToArray(); } }

		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.s_FrameCount++;
			// Time advances by the given step rather than by the wall clock; Unity's deltaTime is
			// the time the last frame actually took.
			Time.s_DeltaTime = deltaTime;
			Time.s_Time += deltaTime;

			while (s_Posted.TryDequeue(out var action)) Guard(action);

			foreach (var b in Behaviours)
				if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
				{
					b.m_Started = true;
					if (b.Message("Start") is IEnumerator routine && b.isActiveAndEnabled) b.StartCoroutine(routine);
				}
			for (s_FixedCarry += deltaTime; s_FixedCarry >= FixedDeltaTime; s_FixedCarry -= FixedDeltaTime)
				foreach (var b in Behaviours) if (b.m_Started && b.isActiveAndEnabled) b.Message("FixedUpdate");
			foreach (var b in Behaviours) if (b.m_Started && b.isActiveAndEnabled) b.Message("Update");

			StepCoroutines(Phase.Update);
			foreach (var b in s_Components.OfType<Behaviour>().ToArray())
				if (b.isActiveAndEnabled) (b is Animator a ? a.m_Playback : (b as Animation)?.m_Playback)?.Tick(b.gameObject);
			foreach (var b in Behaviours) if (b.m_Started && b.isActiveAndEnabled) b.Message("LateUpdate");
			Canvas.ForceUpdateCanvases();
			PumpAudio(deltaTime);
			StepCoroutines(Phase.EndOfFrame);

			foreach (var c in s_PendingRemoval.ToArray())
			{
				if (c is Transform t) t.Detach();
				else c.m_GameObject?.m_Components.Remove(c);
			}
			s_PendingRemoval.Clear();
		}

		static void StepCoroutines(Phase phase)
		{
			foreach (var b in Behaviours)
				foreach (var c in b.m_Coroutines.ToArray())
					if (!b.m_Destroyed) c.Step(phase);
		}

		static void PumpAudio(float deltaTime)
		{
			int rate = AudioSettings.outputSampleRate, block = Math.Max(1, AudioSettings.GetConfiguration().dspBufferSize);
			s_AudioCarry += deltaTime * rate;
			// OnAudioFilterRead runs here on the main thread during Frame, with a fresh
			// zero-filled two-channel buffer per GameObject and block whose output goes nowhere;
			// Unity calls it on the audio thread with the audio being mixed.
			var filters = Behaviours.Where(b => b.isActiveAndEnabled && Component.FindMessage(b.GetType(), "OnAudioFilterRead", 2) != null)
				.GroupBy(b => b.gameObject).ToArray();
			int frames = (int)s_AudioCarry;
			s_AudioCarry -= frames;
			for (int n; frames > 0; frames -= n)
			{
				n = Math.Min(frames, block);
				foreach (var group in filters)
				{
					var data = new float[n * 2];
					foreach (var f in group) if (f.isActiveAndEnabled) f.Message("OnAudioFilterRead", data, 2);
				}
			}
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			float end = Time.time + seconds;
			while (Time.time + deltaTime * 0.5f < end) Frame(deltaTime);
		}

		public static bool RunUntil(Func<bool> done, float maxSeconds = 10f)
		{
			float end = Time.time + maxSeconds;
			while (!done())
			{
				if (Time.time >= end) return false;
				if (Volatile.Read(ref s_PendingIO) > 0) Thread.Sleep(16);
				Frame();
			}
			return true;
		}

		public static void Reset()
		{
			foreach (var go in GameObject.s_All.ToArray()) if (go.transform == null || go.transform.parent == null) Object.DestroyImmediate(go);
			GameObject.s_All.Clear();
			s_Components.Clear();
			s_PendingRemoval.Clear();
			while (s_Posted.TryDequeue(out _)) { }
			OpenedUrls.Clear();
			QuitRequested = false;
			s_AudioCarry = 0;
			s_FixedCarry = 0f;
			Time.s_Time = Time.s_DeltaTime = 0f;
			Time.s_FrameCount = 0;
		}
	}
}
