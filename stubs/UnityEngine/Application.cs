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
		public static string version { get { return Setting("UNITY_APP_VERSION") ?? "3.3.4"; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isMobilePlatform { get { return false; } }

		/// <summary>
		/// Only records the link in PlayerLoop, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { PlayerLoop.OpenedUrls.Add(url); }
		/// <summary>
		/// Does not end the process as Unity does in a player: it saves the prefs and sends
		/// OnApplicationQuit, once.
		/// </summary>
		public static void Quit()
		{
			if (PlayerLoop.QuitRequested) return;
			PlayerLoop.QuitRequested = true;
			PlayerPrefs.Save();
			foreach (var c in PlayerLoop.s_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed) mb.Message("OnApplicationQuit");
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}
}
