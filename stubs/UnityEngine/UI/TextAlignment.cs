// Stand-in for Unity's UnityEngine.TextAlignment.
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left = 0,
		Center = 1,
		Right = 2
	}
}
