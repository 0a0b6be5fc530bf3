// Stand-in for Unity's UnityEngine.ColorUtility: HTML colour strings.
using System.Globalization;

namespace UnityEngine
{
	public class ColorUtility
	{
		static readonly (string name, Color color)[] s_Named =
		{
			("red", new Color(1f, 0f, 0f)), ("cyan", new Color(0f, 1f, 1f)), ("blue", Color.blue), ("darkblue", new Color(0f, 0f, 160f / 255f)), ("lightblue", new Color(173f / 255f, 216f / 255f, 230f / 255f)),
			("purple", new Color(128f / 255f, 0f, 128f / 255f)), ("yellow", new Color(1f, 1f, 0f)), ("lime", new Color(0f, 1f, 0f)), ("fuchsia", Color.magenta), ("magenta", Color.magenta),
			("white", Color.white), ("silver", new Color(192f / 255f, 192f / 255f, 192f / 255f)), ("grey", new Color(128f / 255f, 128f / 255f, 128f / 255f)), ("gray", new Color(128f / 255f, 128f / 255f, 128f / 255f)),
			("black", Color.black), ("orange", new Color(1f, 165f / 255f, 0f)), ("brown", new Color(165f / 255f, 42f / 255f, 42f / 255f)), ("maroon", new Color(128f / 255f, 0f, 0f)),
			("green", new Color(0f, 128f / 255f, 0f)), ("olive", new Color(128f / 255f, 128f / 255f, 0f)), ("navy", new Color(0f, 0f, 128f / 255f)), ("teal", new Color(0f, 128f / 255f, 128f / 255f)),
			("aqua", new Color(0f, 1f, 1f)),
		};

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(htmlString)) return false;
			if (htmlString[0] != '#')
			{
				foreach (var n in s_Named) if (n.name == htmlString.ToLowerInvariant()) { color = n.color; return true; }
				return false;
			}
			var hex = htmlString.Substring(1);
			if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v)) return false;
			switch (hex.Length)
			{
				case 3: color = new Color32((byte)((v >> 8 & 0xF) * 17), (byte)((v >> 4 & 0xF) * 17), (byte)((v & 0xF) * 17), 255); return true;
				case 4: color = new Color32((byte)((v >> 12 & 0xF) * 17), (byte)((v >> 8 & 0xF) * 17), (byte)((v >> 4 & 0xF) * 17), (byte)((v & 0xF) * 17)); return true;
				case 6: color = new Color32((byte)(v >> 16), (byte)(v >> 8), (byte)v, 255); return true;
				case 8: color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v); return true;
				default: return false;
			}
		}
	}
}
