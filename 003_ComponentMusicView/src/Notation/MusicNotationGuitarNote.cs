/*
 * Pairs a fret with a string; tab drawing skips a note whose string is -1.
 */
namespace Component_MusicView.Notation
{
    public struct MusicNotationGuitarNote
    {
        public int GuitarFret;
        public int GuitarString;
    }
}
