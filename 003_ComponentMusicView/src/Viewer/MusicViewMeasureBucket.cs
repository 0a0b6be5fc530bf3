namespace Component_MusicView.Viewer
{
    /// <summary>
    /// Horizontal room of one time slot of a bar: what sticks out left, the item itself, what sticks out
    /// right; it covers the displacements from its start to its end.
    /// </summary>
    public class MusicViewMeasureBucket
    {
        public float Center;
        public float DisplacementEnd;
        public float DisplacementStart;
        public float Left;
        public float MinPadding;
        public float Right;

        public float Size => Left + Center + Right;
    }
}
