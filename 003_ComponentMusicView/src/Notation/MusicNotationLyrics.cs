namespace Component_MusicView.Notation
{
    /// <summary>
    /// A text (lyric syllable or note name) at a 0..1 displacement in its measure.
    /// </summary>
    public class MusicNotationLyrics
    {
        /// <summary>
        /// Stands in for an empty measure when its width is measured.
        /// </summary>
        public static readonly MusicNotationLyrics Empty = new MusicNotationLyrics { Displacement = 0, Text = "Empty" };

        public float Displacement;
        public string Text;
    }
}
