// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder: there is no layout engine headless, so a rebuild does nothing.
namespace UnityEngine.UI
{
	public class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
