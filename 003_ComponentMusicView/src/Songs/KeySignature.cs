using Component_MusicXml;

namespace Component_MusicView.Songs
{
    /// <summary>
    /// Key of a measure as MIDI gives it: sharps (positive) or flats (negative), and 0 major / 1 minor.
    /// </summary>
    public readonly record struct KeySignature(int SharpsFlats, int MajorMinor)
    {
        public static readonly KeySignature Default = new KeySignature(0, 0);

        /// <summary>
        /// Pitch class of the tonic, 0 (C) to 11 (B); a minor key gives its own tonic, e.g. A for no accidentals.
        /// </summary>
        public int BaseNote => ((SharpsFlats * 7 + (MajorMinor == 1 ? 9 : 0)) % 12 + 12) % 12;

        public static KeySignature Transpose(KeySignature keySignature, int transpose)
        {
            return new KeySignature(keySignature.SharpsFlats.Transpose(transpose).Normalize(false), keySignature.MajorMinor);
        }
    }
}
