// Stand-in for Unity's UnityEngine.Screen: a fixed window size (UNITY_SCREEN_WIDTH/HEIGHT, default 1080x1920) and settable modes.
using System;

namespace UnityEngine
{
	public sealed class Screen
	{
		static int Setting(string name, int fallback) { return int.TryParse(Environment.GetEnvironmentVariable(name), out var v) && v > 0 ? v : fallback; }

		public static int width { get { return Setting("UNITY_SCREEN_WIDTH", 1080); } }
		public static int height { get { return Setting("UNITY_SCREEN_HEIGHT", 1920); } }
		/// <summary>
		/// Fixed here; Unity reports the device's DPI, or 0 when it cannot be read.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool fullScreen { get; set; }
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
}
