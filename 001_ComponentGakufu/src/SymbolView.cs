/*
 * Shows one named symbol sprite: "Arrow up" and "Arrow down" map to font sprites, and any other
 * name passes a null sprite to the base.
 */
using Component_Vector;
using UnityEngine;
namespace Component_Gakufu
{
	public class SymbolView: VectorSprite
	{
		public SymbolView(MusicFont musicFont, string symbolName, float scale = 1)
			: base(GetSprite(musicFont, symbolName), Vector2.zero, scale)
		{
		}
		
		private static Sprite GetSprite(MusicFont musicFont, string symbolName)
		{
			switch (symbolName)
			{
			case "Arrow up":
				return musicFont.Symbols.ArrowUpSprite;
			case "Arrow down":
				return musicFont.Symbols.ArrowDownSprite;
			}
			
			return null;
		}
	}
}
