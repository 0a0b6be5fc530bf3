// Stand-in for Unity's UnityEngine.Time: a clock advanced by PlayerLoop.Frame.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Real = Stopwatch.StartNew();
		internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime;
		internal static int s_FrameCount;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float timeSinceLevelLoad { get { return s_Time; } }
		public static float fixedTime { get { return s_Time; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return s_FrameCount; } }
		public static float realtimeSinceStartup { get { return (float)s_Real.Elapsed.TotalSeconds; } }
	}
}
