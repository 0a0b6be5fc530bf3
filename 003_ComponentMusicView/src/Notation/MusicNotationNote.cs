/*
 * Holds one written note: its MIDI pitch, staff line and accidental (+1 when the pitch is a
 * sharp), the chord that owns it, and optional guitar and bass tab notes.
 */
using UnityEngine;

namespace Component_MusicView.Notation
{
    public class MusicNotationNote
    {
        public readonly MusicNotationChord Chord;
        public int Accidental;
        public MusicNotationGuitarNote BassNote;
        public MusicNotationGuitarNote GuitarNote;
        public float Line;
        public int Note;
        public float OffsetX;

        public MusicNotationNote(MusicNotationChord chord)
        {
            Chord = chord;
        }

        public MusicNotationNote(MusicNotationChord chord, int note, bool isBassClef) : this(chord)
        {
            Note = note;
            Line = MusicNotationHelper.CalculateLine(Note, isBassClef);
            Accidental = MusicNotationHelper.IsSharp(Note) ? 1 : 0;
        }

        /// <summary>
        /// Doubles Line so half-line staff steps become whole numbers; 2.5 becomes 5. This value is
        /// the key used by the measure's accidental buffer.
        /// </summary>
        public int IntLine => (int)(Line * 2);

        /// <summary>
        /// True when Line has no fractional part.
        /// </summary>
        public bool IsLine => Mathf.Approximately(Line - (int)Line, 0);

        public bool IsPartOfChordWithOffset { get; set; }

        /// <summary>
        /// Copies pitch, accidental, line and offset onto a new owner chord. GuitarNote, BassNote
        /// and IsPartOfChordWithOffset are not copied.
        /// </summary>
        public MusicNotationNote Clone(MusicNotationChord chord)
        {
            return new MusicNotationNote(chord)
                {Note = Note, Accidental = Accidental, Line = Line, OffsetX = OffsetX};
        }
    }
}
