/*
 * Draws a harmonic marking as left-aligned, vertically centred text at a fixed scale, and checks
 * whether a label is one of the fixed harmonic abbreviations.
 */
using System.Linq;
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
    public class HarmonicView : VectorText
    {
        static readonly string[] AllowedHarmonics = { "A.H.", "P.H.", "N.H.", "H.H.", "T.H.", "Harm." };

        const float Scale = 0.45f;

        public HarmonicView(MusicFont musicFont, string text)
            : base(musicFont.TextFont, text, Scale, TextAlignment.Left, VerticalTextAlignment.Middle)
        {
        }

        public static bool IsHarmonic(MeasureColumnView column, int staffIndex, string text)
        {
            // The match is exact and case-sensitive, so "a.h." or "A.H" returns false.
            return AllowedHarmonics.Contains(text);
        }
    }
}
