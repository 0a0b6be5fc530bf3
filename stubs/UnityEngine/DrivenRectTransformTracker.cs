// Stand-in for Unity's UnityEngine.DrivenRectTransformTracker (an editor aid; nothing to track headless).
namespace UnityEngine
{
	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
		public void Clear() { }
	}

	[System.Flags]
	public enum DrivenTransformProperties { None = 0, SizeDeltaX = 4096, SizeDeltaY = 8192, SizeDelta = 12288 }
}
