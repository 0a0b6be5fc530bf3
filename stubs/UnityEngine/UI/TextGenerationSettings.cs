// Stand-in for Unity's UnityEngine.TextGenerationSettings: the parts of a Text's settings the measuring uses.
namespace UnityEngine
{
	public struct TextGenerationSettings
	{
		public int fontSize;
	}
}
