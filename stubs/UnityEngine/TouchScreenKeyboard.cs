// Stand-in for Unity's UnityEngine.TouchScreenKeyboard: a desktop has no on-screen keyboard.
namespace UnityEngine
{
	public sealed class TouchScreenKeyboard
	{
		public static bool visible { get { return false; } }
	}
}
