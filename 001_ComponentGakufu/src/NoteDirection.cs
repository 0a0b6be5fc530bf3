namespace Component_Gakufu
{
    /// <summary>
    /// NoteView.Direction for an up stem (down is -1).
    /// </summary>
    public static class NoteDirection
    {
        public const int Up = 1;
    }
}
