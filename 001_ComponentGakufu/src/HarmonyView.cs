/*
 * Shows a chord-symbol string in the harmony font at 0.55 scale, centred both ways and padded with
 * spaces on each side. It also records the index of the staff the symbol belongs to.
 */
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
    public class HarmonyView: VectorText
    {
        public readonly int StaffIndex;
        const string Padding = "    ";

        public HarmonyView(MusicFont musicFont, string text, int staffIndex, Color? color)
            : base(musicFont.HarmonyFont, Padding + text + Padding, 0.55f, TextAlignment.Center, VerticalTextAlignment.Center)
        {
            this.StaffIndex = staffIndex;
            // A missing colour stays null rather than becoming a default colour.
            this.Color = color.HasValue ? (Color32)color.Value : (Color32?)null;
        }
    }
}
