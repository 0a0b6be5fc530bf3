/*
 * Lays out a row of augmentation dots, 18 units apart times the scale, then sizes the group to fit
 * them.
 */
using Component_Vector;
using UnityEngine;
namespace Component_Gakufu
{
	public class AugmentationDotView: VectorGroup
	{
		public readonly float Scale;
		
		public AugmentationDotView(MusicFont musicFont, int dots, float scale = 1)
		{
			Scale = scale;
			
			float dotOffset = 18 * scale;
			
			// With 3 dots and scale 0.5 the dots sit at x = 0, 9 and 18; zero dots gives an empty
			// group.
			for (int i = 0; i < dots; i += 1)
			{
				var position = new Vector2(i * dotOffset, 0);
				var sprite = new VectorSprite(musicFont.Dots.AugmentationSprite, position, scale);
				Items.Add(sprite);
			}
			
			SizeToFit();
		}
	}
}
