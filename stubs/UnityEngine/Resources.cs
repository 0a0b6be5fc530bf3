// Stand-in for Unity's UnityEngine.Resources: the app ships no Resources folder, so nothing is found.
namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return null; }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(); }
	}
}
