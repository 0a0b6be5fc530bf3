namespace Component_MusicView.Notation
{
    /// <summary>
    /// One accidental of a chord: -2..2 (flat-flat to sharp-sharp, 0 natural), its line, and its column
    /// left of the note heads with the width of the columns before it (in staff units).
    /// </summary>
    public class MusicNotationAccidental
    {
        public int Accidental;
        public int Column;
        public float Line;
        public float OffsetX;
    }
}
