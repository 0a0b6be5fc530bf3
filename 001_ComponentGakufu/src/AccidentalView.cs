/*
 * Builds the text glyph for an accidental from the music font's accidental table, optionally
 * wrapped in parentheses; the integer-alter constructor converts the alteration to a value first
 * and never adds parentheses.
 */
using Component_MusicXml;
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
    public class AccidentalView : VectorText
    {
        public readonly AccidentalValue Value;
        public NoteheadView Notehead;

        public AccidentalView(MusicFont renderer, AccidentalValue accidentalValue, bool parentheses, float scale = 1)
            : base(renderer.Accidentals.Font, GetText(renderer, accidentalValue, parentheses), scale, TextAlignment.Left, VerticalTextAlignment.Top)
        {
            Value = accidentalValue;
        }

        public AccidentalView(MusicFont renderer, int alter, float scale = 1)
            : this(renderer, AccidentalExtensions.FromAlter(alter), false, scale)
        {
        }

        /// <summary>
        /// Parentheses are added only when the font returns a non-empty string, so a null or empty
        /// glyph passes through unchanged.
        /// </summary>
        private static string GetText(MusicFont renderer, AccidentalValue accidentalValue, bool parentheses)
        {
            var text = renderer.Accidentals.GetText(accidentalValue);

            if (string.IsNullOrEmpty(text) || !parentheses)
            {
                return text;
            }

            return "(" + text + ")";
        }
    }
}
