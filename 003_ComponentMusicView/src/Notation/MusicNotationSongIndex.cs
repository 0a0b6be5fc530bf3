namespace Component_MusicView.Notation
{
    /// <summary>
    /// Cache key of a built notation: channel, transpose and clef.
    /// </summary>
    public readonly record struct MusicNotationSongIndex(int Channel, int Transpose, bool Bass);
}
