namespace Component_Gakufu
{
    /// <summary>
    /// Stem directions as NoteView.Direction gives them.
    /// </summary>
    public static class NoteDirection
    {
        public const int Up = 1;
        public const int Down = -1;
    }
}
