namespace Component_MusicView.Songs
{
    /// <summary>
    /// Meter of a measure; Denominator is the real note value (4, 8...), not the MIDI exponent.
    /// </summary>
    public record struct TimeSignature
    {
        public static readonly TimeSignature Default = new TimeSignature { Numerator = 4, Denominator = 4 };

        public int Numerator { get; set; }

        public int Denominator { get; set; }

        /// <summary>
        /// Length in quarter notes, e.g. 3 for both 3/4 and 6/8.
        /// </summary>
        public float Beats => Numerator * 4f / Denominator;
    }
}
