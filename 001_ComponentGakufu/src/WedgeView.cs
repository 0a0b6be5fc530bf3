/*
 * Draws a hairpin as two anti-aliased lines using the font's hairpin thickness. A crescendo opens
 * from the start point to two end points 0.65 space either side of end.y. A diminuendo mirrors
 * this, running from two points either side of start.y to the end point. Any other wedge type
 * leaves the group empty. With space height 20, the open end spans 26 units.
 */
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class WedgeView : VectorGroup
    {
        public WedgeView(MusicFont musicFont, Vector2 start, Vector2 end, WedgeType wedgeType)
        {
            float thickness = musicFont.SpaceHeight * musicFont.EngravingDefaults.HairpinThickness;
            float offset = musicFont.SpaceHeight * 1.3f * 0.5f;
            if (wedgeType == WedgeType.Crescendo)
            {
                float y1 = end.y + offset;
                float y2 = end.y - offset;

                VectorLine vectorLine1 = VectorLine.Regular(start, new Vector2(end.x, y1), thickness);
                vectorLine1.Sprite = musicFont.AntiAliasLineSprite;
                VectorLine vectorLine2 = VectorLine.Regular(start, new Vector2(end.x, y2), thickness);
                vectorLine2.Sprite = musicFont.AntiAliasLineSprite;

                this.Items.Add(vectorLine1);
                this.Items.Add(vectorLine2);
            }
            else if (wedgeType == WedgeType.Diminuendo)
            {
                float y1 = start.y + offset;
                float y2 = start.y - offset;

                VectorLine vectorLine1 = VectorLine.Regular(new Vector2(start.x, y1), end, thickness);
                vectorLine1.Sprite = musicFont.AntiAliasLineSprite;
                VectorLine vectorLine2 = VectorLine.Regular(new Vector2(start.x, y2), end, thickness);
                vectorLine2.Sprite = musicFont.AntiAliasLineSprite;

                this.Items.Add(vectorLine1);
                this.Items.Add(vectorLine2);
            }

            this.SizeToFit();
        }
    }
}
