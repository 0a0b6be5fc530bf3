/*
 * Draws one brace sprite scaled to the given height plus 8, with its width rounded, pivoted at (1,
 * 0) and moved by -4 on both axes.
 */
using Component_Vector;
using UnityEngine;
namespace Component_Gakufu
{
	public class BraceView: VectorGroup
	{
		public BraceView(MusicFont renderer, float height)
		{
			var sprite = renderer.Staves.BraceSprite;
			var size = SpriteHelper.GetSizeWithHeight(sprite, height + 8);
			size.x = Mathf.Round(size.x);
			
			var brace = new VectorSprite(sprite, new Vector2(-4, -4), size, new Vector2(1, 0));
			
			Items.Add(brace);
			
			SizeToFit();
		}
	}
}
