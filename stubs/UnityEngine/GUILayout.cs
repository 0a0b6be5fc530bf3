// Stand-in for Unity's UnityEngine.GUILayout (immediate-mode GUI; nothing is drawn headless).
namespace UnityEngine
{
	public class GUILayout
	{
		public static void Space(float pixels) { }
	}
}
