// Stand-in for Unity's UnityEngine.Resources: the app ships no Resources folder, so nothing is found.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return null; }
		public static Object Load(string path) { return null; }
		public static Object Load(string path, Type systemTypeInstance) { return null; }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(); }
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(); }
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
