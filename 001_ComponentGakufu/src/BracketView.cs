/*
 * Draws a staff bracket from a top sprite, a vertical line and a bottom sprite, all placed 24
 * units left of x = 0. The line runs from y = -8 to height + 8. Its thickness is a quarter of the
 * top sprite's width, and it is centred by adding half of that.
 */
using Component_Vector;
using UnityEngine;
namespace Component_Gakufu
{
	public class BracketView: VectorGroup
	{
		public BracketView(MusicFont musicFont, float height)
		{
			float thickness = SpriteHelper.GetSize(musicFont.Staves.BracketTopSprite).x * 0.25f;
			
			float offsetX = -24;		// Standing for 3 spaces.
			
			var topSprite = musicFont.Staves.BracketTopSprite;
			var bottomSprite = musicFont.Staves.BracketBottomSprite;
			float halfThickness = thickness * 0.5f;
			
			var top = new VectorSprite(topSprite, new Vector2(offsetX, -8));
			var middle = VectorLine.Vertical(new Vector2(halfThickness + offsetX, -8), 
				new Vector2(halfThickness + offsetX, height + 8), thickness);
			var bottom = new VectorSprite(bottomSprite, new Vector2(offsetX, height + 8));
			
			Items.Add(top);
			Items.Add(middle);
			Items.Add(bottom);
			
			SizeToFit();
		}
	}
}
