/*
 * Turns MIDI note numbers into display names, either Indian note letters relative to a key's base
 * note or Western letter names with an octave number. The Indian form folds the note into the
 * twelve semitones above the base. It then adds one apostrophe per octave moved: before the letter
 * for lower octaves, after it for higher ones. The Western form is a plain lookup in one of three
 * 128-entry tables, picked by the nullable flat preference.
 */
using System.Text;

namespace Component_MusicView.Notation
{
    public static class NoteNameHelper
    {
        #region Public methods

        /// <summary>
        /// The result is built from an octave count and an index 0 to 11. With base 60, midi 48
        /// becomes 60 with octave -1, giving "'S"; midi 74 becomes 62 with octave 1, giving "R'".
        /// </summary>
        public static string MidiToIndianName(int midi, int keySignatureMidiBase)
        {
            // Counts how many octaves midi was shifted; negative means it started below the base.
            int octave = 0;

            // Normalize midi input (only touching the octave)
            while (midi < keySignatureMidiBase)
            {
                midi += 12;
                --octave;
            }

            // The upper bound is exclusive, so after both loops midi lies in [base, base + 12) and
            // index is 0 to 11.
            int maxMidiValue = keySignatureMidiBase + 12;
            while (midi >= maxMidiValue)
            {
                midi -= 12;
                ++octave;
            }

            int index = midi - keySignatureMidiBase;
            StringBuilder result = new StringBuilder();

            // Lower octaves put apostrophes before the letter; each pass moves octave back toward
            // zero.
            while (octave < 0)
            {
                result.Append("'");
                ++octave;
            }

            result.Append(IndianNames[index]);

            // Higher octaves put apostrophes after the letter.
            while (octave > 0)
            {
                result.Append("'");
                --octave;
            }

            return result.ToString();
        }

        
        /// <summary>
        /// midi is used directly as the table index, so it must be 0 to 127. 60 gives "C4" in every
        /// table, and 63 gives "E♭4" for true, "D♯4" for false and "E♭4" for null.
        /// </summary>
        public static string MidiToWesternName(int midi, bool? preferFlats)
        {
            // Null selects the Mixed table instead of either fixed spelling.
            if (preferFlats.HasValue)
                return preferFlats.Value ? Flats[midi] : Sharps[midi];

            return Mixed[midi];
        }

        #endregion

        #region Private fields
        /// <summary>
        /// Names for MIDI 0 to 127 with every black key spelled as a flat, starting at C-1 so that
        /// 60 is C4 and ending at G9.
        /// </summary>
        private static readonly string[] Flats =
        {
            "C-1", "D♭-1", "D-1", "E♭-1", "E-1", "F-1",
            "G♭-1", "G-1", "A♭-1", "A-1", "B♭-1", "B-1",
            "C0", "D♭0", "D0", "E♭0", "E0", "F0",
            "G♭0", "G0", "A♭0", "A0", "B♭0", "B0",
            "C1", "D♭1", "D1", "E♭1", "E1", "F1",
            "G♭1", "G1", "A♭1", "A1", "B♭1", "B1",
            "C2", "D♭2", "D2", "E♭2", "E2", "F2",
            "G♭2", "G2", "A♭2", "A2", "B♭2", "B2",
            "C3", "D♭3", "D3", "E♭3", "E3", "F3",
            "G♭3", "G3", "A♭3", "A3", "B♭3", "B3",
            "C4", "D♭4", "D4", "E♭4", "E4", "F4",
            "G♭4", "G4", "A♭4", "A4", "B♭4", "B4",
            "C5", "D♭5", "D5", "E♭5", "E5", "F5",
            "G♭5", "G5", "A♭5", "A5", "B♭5", "B5",
            "C6", "D♭6", "D6", "E♭6", "E6", "F6",
            "G♭6", "G6", "A♭6", "A6", "B♭6", "B6",
            "C7", "D♭7", "D7", "E♭7", "E7", "F7",
            "G♭7", "G7", "A♭7", "A7", "B♭7", "B7",
            "C8", "D♭8", "D8", "E♭8", "E8", "F8",
            "G♭8", "G8", "A♭8", "A8", "B♭8", "B8",
            "C9", "D♭9", "D9", "E♭9", "E9", "F9",
            "G♭9", "G9"
        };

        /// <summary>
        /// Twelve entries, one per semitone above the key base, with index 0 being the base note
        /// itself.
        /// </summary>
        private static readonly string[] IndianNames =
        {
            "S", "r", "R", "g", "G", "m",
            "M", "P", "d", "D", "n", "N"
        };

        /// <summary>
        /// Same layout as Flats, but spells C♯, F♯ and G♯ as sharps and E♭ and B♭ as flats.
        /// </summary>
        private static readonly string[] Mixed =
        {
            "C-1", "C♯-1", "D-1", "E♭-1", "E-1", "F-1",
            "F♯-1", "G-1", "G♯-1", "A-1", "B♭-1", "B-1",
            "C0", "C♯0", "D0", "E♭0", "E0", "F0",
            "F♯0", "G0", "G♯0", "A0", "B♭0", "B0",
            "C1", "C♯1", "D1", "E♭1", "E1", "F1",
            "F♯1", "G1", "G♯1", "A1", "B♭1", "B1",
            "C2", "C♯2", "D2", "E♭2", "E2", "F2",
            "F♯2", "G2", "G♯2", "A2", "B♭2", "B2",
            "C3", "C♯3", "D3", "E♭3", "E3", "F3",
            "F♯3", "G3", "G♯3", "A3", "B♭3", "B3",
            "C4", "C♯4", "D4", "E♭4", "E4", "F4",
            "F♯4", "G4", "G♯4", "A4", "B♭4", "B4",
            "C5", "C♯5", "D5", "E♭5", "E5", "F5",
            "F♯5", "G5", "G♯5", "A5", "B♭5", "B5",
            "C6", "C♯6", "D6", "E♭6", "E6", "F6",
            "F♯6", "G6", "G♯6", "A6", "B♭6", "B6",
            "C7", "C♯7", "D7", "E♭7", "E7", "F7",
            "F♯7", "G7", "G♯7", "A7", "B♭7", "B7",
            "C8", "C♯8", "D8", "E♭8", "E8", "F8",
            "F♯8", "G8", "G♯8", "A8", "B♭8", "B8",
            "C9", "C♯9", "D9", "E♭9", "E9", "F9",
            "F♯9", "G9"
        };

        /// <summary>
        /// Same layout as Flats, with every black key spelled as a sharp.
        /// </summary>
        private static readonly string[] Sharps =
        {
            "C-1", "C♯-1", "D-1", "D♯-1", "E-1", "F-1",
            "F♯-1", "G-1", "G♯-1", "A-1", "A♯-1", "B-1",
            "C0", "C♯0", "D0", "D♯0", "E0", "F0",
            "F♯0", "G0", "G♯0", "A0", "A♯0", "B0",
            "C1", "C♯1", "D1", "D♯1", "E1", "F1",
            "F♯1", "G1", "G♯1", "A1", "A♯1", "B1",
            "C2", "C♯2", "D2", "D♯2", "E2", "F2",
            "F♯2", "G2", "G♯2", "A2", "A♯2", "B2",
            "C3", "C♯3", "D3", "D♯3", "E3", "F3",
            "F♯3", "G3", "G♯3", "A3", "A♯3", "B3",
            "C4", "C♯4", "D4", "D♯4", "E4", "F4",
            "F♯4", "G4", "G♯4", "A4", "A♯4", "B4",
            "C5", "C♯5", "D5", "D♯5", "E5", "F5",
            "F♯5", "G5", "G♯5", "A5", "A♯5", "B5",
            "C6", "C♯6", "D6", "D♯6", "E6", "F6",
            "F♯6", "G6", "G♯6", "A6", "A♯6", "B6",
            "C7", "C♯7", "D7", "D♯7", "E7", "F7",
            "F♯7", "G7", "G♯7", "A7", "A♯7", "B7",
            "C8", "C♯8", "D8", "D♯8", "E8", "F8",
            "F♯8", "G8", "G♯8", "A8", "A♯8", "B8",
            "C9", "C♯9", "D9", "D♯9", "E9", "F9",
            "F♯9", "G9"
        };
        #endregion
    }
}
