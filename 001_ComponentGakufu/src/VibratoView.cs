/*
 * Tiles the vibrato sprite from x 0 in steps of 85% of its width while x is below width plus one
 * step, so neighbours overlap and the row reaches at least width; a width of 0 still gives one
 * sprite.
 */
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class VibratoView : VectorGroup
    {
        public VibratoView(MusicFont musicFont, float width)
        {
            Sprite sprite = musicFont.Notations.VibratoSprite;

            float spriteWidth = SpriteHelper.GetSize(sprite).x * 0.85f;
            for (var x = 0f; x < width + spriteWidth; x += spriteWidth)
            {
                VectorSprite item = new VectorSprite(sprite, new Vector2(x, 0));
                this.Items.Add(item);
            }
            this.SizeToFit();
        }
    }
}
