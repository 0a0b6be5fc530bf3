// Stand-in for Unity's UnityEngine.Input: no device; everything reads as idle.
namespace UnityEngine
{
	public sealed class Input
	{
		public static Touch[] touches { get { return new Touch[0]; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public struct Touch
	{
	}
}
