/*
 * Draws a slide as a straight line whose thickness is the font's slur midpoint thickness scaled by
 * the space height. Sloped lines get the anti-alias line sprite, while level lines keep the base
 * line's sprite.
 */
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class SlideView : VectorLine
    {
        private SlideView(MusicFont musicFont, Vector2 start, Vector2 end, Vector2 extrude) : base(start, end, extrude)
        {
            if (!Mathf.Approximately(start.y, end.y))
            {
                this.Sprite = musicFont.AntiAliasLineSprite;
            }
        }

        public static SlideView Create(MusicFont musicFont, Vector2 start, Vector2 end)
        {
            float thickness = musicFont.SpaceHeight * musicFont.EngravingDefaults.SlurMidpointThickness;
            Vector2 extrude = VectorLine.CalculateExtrudeRegular(start, end, thickness);

            return new SlideView(musicFont, start, end, extrude);
        }
    }
}
