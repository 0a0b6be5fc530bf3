namespace Component_MusicView.Notation
{
    /// <summary>
    /// Tunings list the open strings from the lowest (index 0) up, as MIDI notes.
    /// </summary>
    public static class GuitarHelper
    {
        public static readonly int[] StandardTuning = { 40, 45, 50, 55, 59, 64 };
        public static readonly int[] BassTuning = { 28, 33, 38, 43 };

        /// <summary>
        /// A chord symbol starts with its root letter; placeholders such as "-", "%" or "N.C." are not chords.
        /// </summary>
        public static bool IsChord(string chord)
        {
            return !string.IsNullOrEmpty(chord) && chord[0] >= 'A' && chord[0] <= 'G';
        }

        /// <summary>
        /// Picks the highest string that reaches the note within maxFret (the lowest string with
        /// preferLowestString); string and fret are -1 when no string can play it.
        /// </summary>
        public static void NoteToFretboard(int[] tuning, int note, int maxFret, out int guitarString, out int guitarFret, bool preferLowestString)
        {
            guitarString = guitarFret = -1;
            for (var i = 0; i < tuning.Length; i++)
            {
                var index = preferLowestString ? i : tuning.Length - 1 - i;
                var fret = note - tuning[index];
                if (fret >= 0 && fret <= maxFret)
                {
                    guitarString = index;
                    guitarFret = fret;
                    return;
                }
            }
        }

        /// <summary>
        /// Moves the root and the bass after "/" by the semitones; the rest of the symbol stays. A null
        /// preference uses C♯, E♭, F♯, G♯ and B♭.
        /// </summary>
        public static string TransposeChord(string chord, int transpose, bool? preferFlats)
        {
            if (transpose == 0 || !IsChord(chord))
            {
                return chord;
            }

            var slash = chord.IndexOf('/');
            if (slash > 0 && slash + 1 < chord.Length && IsChord(chord.Substring(slash + 1)))
            {
                return TransposeChord(chord.Substring(0, slash), transpose, preferFlats) + "/" +
                       TransposeChord(chord.Substring(slash + 1), transpose, preferFlats);
            }

            var note = "C D EF G A B".IndexOf(chord[0]);
            var length = 1;
            for (; length < chord.Length && "♯#♭b".IndexOf(chord[length]) >= 0; length++)
            {
                note += "♯#".IndexOf(chord[length]) >= 0 ? 1 : -1;
            }

            return MusicNotationHelper.GetNoteName(note + transpose, preferFlats) + chord.Substring(length);
        }
    }
}
