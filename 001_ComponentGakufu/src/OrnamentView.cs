/*
 * Wraps ornament glyphs from the font as sprites placed at the origin. Mordents use 0.7 scale and
 * horizontal turns use 0.9. A glyph looked up by a direction string takes its scale and anchor
 * from the caller.
 */
using UnityEngine;
using Component_Vector;
using Component_MusicXml;

namespace Component_Gakufu
{
    public class OrnamentView : VectorSprite
    {
        public OrnamentView(MusicFont musicFont, Mordent mordent)
            : base(musicFont.Ornaments.GetSprite(mordent), Vector2.zero, 0.7f)
        {

        }

        public OrnamentView(MusicFont musicFont, string otherDirection, float scale, Vector2 anchor)
            : base(musicFont.Ornaments.GetSprite(otherDirection), Vector2.zero, scale, anchor)
        {

        }

        public OrnamentView(MusicFont musicFont, HorizontalTurn horizontalTurn)
            : base(musicFont.Ornaments.GetSprite(horizontalTurn), Vector2.zero, 0.9f)
        {

        }
    }
}
