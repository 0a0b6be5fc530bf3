// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: scenes are not stored; a load finishes at once
// (the host builds the objects a scene would hold).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName) { return new AsyncOperation(); }
	}
}
