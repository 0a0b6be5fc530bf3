// Stand-in for Unity's UnityEngine.UI.ColorBlock: the tints of a Selectable's states.
namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor { get; set; }

		public Color disabledColor { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get { return new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) }; }
		}
	}
}
