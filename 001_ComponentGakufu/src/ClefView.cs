/*
 * Builds a clef glyph from the music font as one vector group and, when the octave shift is
 * nonzero, adds an 8 or 15 numeral above or below it. The constructor adds the clef sprite first.
 * It then places the numeral relative to the clef's width and its top or bottom edge, and finally
 * sizes the group to cover both. Small clefs use two-thirds scale for the clef and the numeral
 * alike. UpdatePosition later sets only the vertical position, using either a staff line or the
 * staff middle.
 */
using UnityEngine;
using Component_Vector;
using Component_MusicXml;

namespace Component_Gakufu
{
    public class ClefView: VectorGroup
    {
        enum OctaveNumberSide { Top, Bottom }
        /// <summary>
        /// Two-thirds scale, passed to both the clef and its numeral so they stay in proportion.
        /// </summary>
        const float SmallScale = 0.6666667f;

        public ClefView(MusicFont musicFont, ClefSign clefSign, int staffLines, int octave, bool small)
        {
            var clefSprite = musicFont.Clefs.GetSprite(clefSign, staffLines);
            var scale = small ? SmallScale : 1f;
            var clefVectorSprite = new VectorSprite(clefSprite, Vector2.zero, scale);
            this.Items.Add(clefVectorSprite);
            // The numeral must be added after the clef sprite exists, because its placement reads
            // that sprite's Size, Top and Bottom. SizeToFit runs last so the group bounds include
            // the numeral.
            this.AddOctaveNumberIfNeeded(musicFont, clefSign, octave, clefVectorSprite, scale);
            this.SizeToFit();
        }

        public void UpdatePosition(ClefSign clefSign, StaffData staffData, int line)
        {
            // Percussion and tab clefs are centred on the staff and ignore the line argument.
            if (clefSign == ClefSign.Percussion || clefSign == ClefSign.Tab)
            {
                Position.y = staffData.Middle;
            }
            else
            {
                Position.y = staffData.LineToY(line);
            }
        }

        /// <summary>
        /// Returns the fraction of the clef width where the numeral's x sits. For example, a G clef
        /// 30 units wide puts the numeral at x 15.6 on either side. Above an F clef the fraction is
        /// 0.68 and below a C clef it is 0.15; any other sign uses 0.5.
        /// </summary>
        static float GetHorizontalOffset(ClefSign clefSign, OctaveNumberSide side)
        {
            if(side == OctaveNumberSide.Top)
            {
                switch(clefSign)
                {
                    case ClefSign.FClef: return 0.68f;
                    case ClefSign.CClef: return 0.40f;
                    case ClefSign.GClef: return 0.52f;
                    default: return 0.5f;
                }
            }
            switch(clefSign)
            {
                case ClefSign.CClef: return 0.15f;
                case ClefSign.GClef: return 0.52f;
                default: return 0.50f;
            }
        }

        void AddOctaveNumberIfNeeded(MusicFont musicFont, ClefSign clefSign, int octave, VectorSprite clefVectorSprite, float clefScale)
        {
            Sprite octaveSprite = null;
            // The magnitude picks the numeral: 2 gives 15 and 1 gives 8. Any other value,
            // including 0, adds nothing. The sign picks the side: positive goes above and negative
            // goes below.
            var absOctave = Mathf.Abs(octave);
            if(absOctave == 2)
            {
                octaveSprite = musicFont.Clefs.FifteenSprite;
            }
            else if(absOctave == 1)
            {
                octaveSprite = musicFont.Clefs.EightSprite;
            }

            if(octaveSprite != null)
            {
                this.AddOctaveSprite(clefSign, clefVectorSprite, octaveSprite, octave > 0 ? OctaveNumberSide.Top : OctaveNumberSide.Bottom, clefScale);
            }
        }

        void AddOctaveSprite(ClefSign clefSign, VectorSprite clefGraphic, Sprite octaveSprite, OctaveNumberSide side, float scale)
        {
            var yOffset = 0f;
            var screenOffset = GetHorizontalOffset(clefSign, side);
            var numberSprite = new VectorSprite(octaveSprite, new Vector2(clefGraphic.Size.x * screenOffset, yOffset), scale);
            if(side == OctaveNumberSide.Top)
            {
                // Above the clef, the numeral is offset from the clef's top edge by minus half its
                // own height. Below, half its height is added to the clef's bottom edge instead.
                numberSprite.Position.y = -numberSprite.Size.y / 2 + clefGraphic.Top;
            }
            else
            {
                numberSprite.Position.y = numberSprite.Size.y / 2 + clefGraphic.Bottom;
            }
            this.Items.Add(numberSprite);
        }
    }
}
