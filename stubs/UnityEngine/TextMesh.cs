// Stand-in for Unity's UnityEngine.TextMesh: the text it holds.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
