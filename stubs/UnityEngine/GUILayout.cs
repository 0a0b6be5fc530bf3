// Stand-in for Unity's UnityEngine.GUILayout (immediate-mode GUI; nothing is drawn headless).
namespace UnityEngine
{
	public class GUILayout
	{
		public static void Space(float pixels) { }
		public static void Label(string text) { }
		public static bool Button(string text) { return false; }
		public static string TextField(string text) { return text; }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
	}
}
