/*
 * Shows a single plucking-hand fingering letter as left-aligned text in the fingering font at 0.7
 * scale. IsPluck accepts exactly one character from the fixed set. It rejects any explicit font
 * style other than italic, while no style passes.
 */
using System.Linq;

using Component_MusicXml;
using Component_Vector;

using UnityEngine;

using FontStyle = Component_MusicXml.FontStyle;

namespace Component_Gakufu
{
    public class PluckView : VectorText
    {
        private static readonly char[] FingeringChars = { 'p', 'm', 'i', 'a', 'o', 't', 'T', 'e' };
        private const float Scale = 0.7f;

        public PluckView(MusicFont musicFont, string text)
            : base(musicFont.Fingerings.Font, text, Scale, TextAlignment.Left)
        {
        }
        public static bool IsPluck(string text, FontStyle? fontStyle)
        {
            if (fontStyle.HasValue && fontStyle.Value != FontStyle.Italic)
            {
                return false;
            }
            return text.Length == 1 && FingeringChars.Contains(text[0]);
        }
    }
}
