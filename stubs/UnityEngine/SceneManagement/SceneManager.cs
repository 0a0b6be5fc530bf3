// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: scenes are not stored; a load finishes at once
// (the host builds the objects a scene would hold).
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static Scene s_Active = new Scene("Main", 0);

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() { return s_Active; }
		public static int sceneCount { get { return 1; } }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { s_Active = new Scene(sceneName, s_Active.buildIndex + 1); sceneLoaded?.Invoke(s_Active, mode); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene("Scene" + sceneBuildIndex); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { LoadScene(sceneName, mode); return new AsyncOperation(); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return new AsyncOperation(); }
	}

	public struct Scene
	{
		internal Scene(string name, int index) { this.name = name; buildIndex = index; }
		public string name { get; }
		public int buildIndex { get; }
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return name != null; }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }
}
