// Stand-in for Unity's UnityEngine.Application: paths and version from environment variables (UNITY_PERSISTENT_DATA_PATH,
// UNITY_STREAMING_ASSETS_PATH, UNITY_DATA_PATH, UNITY_APP_VERSION) with working defaults; a desktop platform; OpenURL and Quit recorded.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string Setting(string name) { var v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }

		public static string persistentDataPath
		{
			get
			{
				var path = Setting("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "briraTix");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static string dataPath
		{
			get
			{
				var set = Setting("UNITY_DATA_PATH");
				if (set != null) return set;
				var baseDir = AppContext.BaseDirectory.TrimEnd('/', '\\');
				if (Directory.Exists(Path.Combine(baseDir, "StreamingAssets"))) return baseDir;
				for (var d = new DirectoryInfo(baseDir); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "008_briraTix", "StreamingAssets"))) return Path.Combine(d.FullName, "008_briraTix");
				return baseDir;
			}
		}
		public static string streamingAssetsPath { get { return Setting("UNITY_STREAMING_ASSETS_PATH") ?? dataPath + "/StreamingAssets"; } }
		public static string temporaryCachePath { get { var p = Path.Combine(Path.GetTempPath(), "briraTix"); Directory.CreateDirectory(p); return p; } }
		public static string version { get { return Setting("UNITY_APP_VERSION") ?? "3.3.4"; } }
		public static string productName { get { return "briraTix"; } }
		public static string identifier { get { return "briraTix"; } }
		public static string unityVersion { get { return "2019.4.0f1"; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void OpenURL(string url) { PlayerLoop.OpenedUrls.Add(url); }
		public static void Quit() { Quit(0); }
		public static void Quit(int exitCode)
		{
			if (PlayerLoop.QuitRequested) return;
			PlayerLoop.QuitRequested = true;
			PlayerPrefs.Save();
			foreach (var c in PlayerLoop.s_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed) mb.Message("OnApplicationQuit");
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }
}
