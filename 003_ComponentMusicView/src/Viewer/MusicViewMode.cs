namespace Component_MusicView.Viewer
{
    /// <summary>
    /// The numeric values are set explicitly, so renumbering changes any value stored as an int.
    /// </summary>
    public enum MusicViewMode
    {
        // Modes that are notation based.
        StandardTrebleScore = 0,
        StandardBassScore = 1,
        TransposedTrebleScore = 2,
        TransposedBassScore = 3,
        GuitarTab = 4,
        BassTab = 5,

        // Modes that are not notation based.
        Lyrics = 6,

        Score = StandardTrebleScore,
        GuitarScore = TransposedTrebleScore,
        BassScore = TransposedBassScore,
        VocalsScoreC = StandardBassScore,
        Karaoke = Lyrics
    }
}
