// Stand-in for Unity's UnityEngine.DrivenRectTransformTracker (an editor aid; nothing to track headless).
namespace UnityEngine
{
	public struct DrivenRectTransformTracker
	{
		public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
		public void Clear() { }
	}

	[System.Flags]
	public enum DrivenTransformProperties
	{
		None = 0, All = -1, AnchoredPositionX = 2, AnchoredPositionY = 4, AnchoredPosition = 6, AnchorMinX = 256, AnchorMinY = 512, AnchorMaxX = 1024, AnchorMaxY = 2048,
		AnchorMin = 768, AnchorMax = 3072, Anchors = 3840, SizeDeltaX = 4096, SizeDeltaY = 8192, SizeDelta = 12288, PivotX = 16384, PivotY = 32768, Pivot = 49152
	}
}
