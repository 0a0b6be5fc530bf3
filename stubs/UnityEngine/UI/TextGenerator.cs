// Stand-in for Unity's UnityEngine.TextGenerator: no font rasteriser; every character is half the font size wide.
using System.Linq;

namespace UnityEngine
{
	public sealed class TextGenerator
	{
		const float characterWidth = 0.5f;

		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			int longest = string.IsNullOrEmpty(str) ? 0 : str.Split('\n').Max(line => line.Length);
			return longest * settings.fontSize * characterWidth;
		}
	}
}
