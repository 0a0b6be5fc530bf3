/*
 * Shows a lyric syllable in the lyric font at 0.45 scale, centred and padded with spaces, and tied
 * to the note view it belongs to. LaneIndex, Staff and OverrideY are left for later layout code to
 * set after construction.
 */
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
    public class LyricView: VectorText
    {
        public readonly NoteView NoteView;

        public int LaneIndex { get; set; }
        public StaffData Staff { get; set; }
        public float? OverrideY { get; set; }
        const string Padding = "    ";

        public LyricView(MusicFont musicFont, string text, NoteView noteView, Color? color)
            : base(musicFont.LyricFont, Padding + text + Padding, 0.45f, TextAlignment.Center, VerticalTextAlignment.Center)
        {
            this.NoteView = noteView;
            this.Color = color.HasValue ? (Color32)color.Value : (Color32?)null;
        }
    }
}
